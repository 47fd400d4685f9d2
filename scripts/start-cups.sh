#!/bin/bash
# Starts the CUPS scheduler stand-in (stubs/cups) on 127.0.0.1:6310 with its config under .run/cups unless it runs,
# and (re)adds its queues.
ROOT=$(cd "$(dirname "$0")/.." && pwd)
RUN=$ROOT/.run/cups
export CUPS_SERVER=127.0.0.1:6310
running() { lpstat -r 2>/dev/null | grep -qx "scheduler is running"; }
if ! running; then
  mkdir -p "$RUN"/{spool/tmp,cache,state,log,ppd,ssl}
  cat > "$RUN/cups-files.conf" <<CONF
ServerRoot $RUN
RequestRoot $RUN/spool
TempDir $RUN/spool/tmp
CacheDir $RUN/cache
StateDir $RUN/state
AccessLog $RUN/log/access_log
ErrorLog $RUN/log/error_log
PageLog $RUN/log/page_log
SystemGroup root
CONF
  /usr/sbin/cupsd -c "$ROOT/stubs/cups/cupsd.conf" -s "$RUN/cups-files.conf" || exit 1
  for i in $(seq 50); do running && break; sleep 0.2; done
fi
lpadmin -p Office-BW -E -v socket://127.0.0.1:9100 -D "Office B/W laser" -L "Floor 1, room 101"
lpadmin -p Office-Color -E -v socket://127.0.0.1:9101 -D "Office color laser" -L "Floor 1, room 102"
lpadmin -p Lab-Copier -E -v socket://127.0.0.1:9102 -D "Lab copier" -L "Floor 2, lab"
lpadmin -p Archive -E -v socket://127.0.0.1:9103 -D "Archive printer" -L "Basement"
lpadmin -p Reception -E -v socket://127.0.0.1:9104 -D "Reception inkjet" -L "Ground floor"
lpadmin -p Plotter -E -v socket://127.0.0.1:9105 -D "Large format plotter" -L "Floor 2, drawing office"
cupsdisable Archive
