#!/bin/bash
# Starts the site on http://127.0.0.1:8080/: fastcgi-mono-server4 (port 9000) behind nginx. Builds nothing.
set -e
. "$(dirname "$0")/env.sh"
RUN=$ROOT/.run
mkdir -p "$RUN/nginx-tmp"
bash "$ROOT/scripts/start-cups.sh"
for p in "$RUN/fastcgi.pid" "$RUN/nginx.pid"; do
  if [ -f "$p" ]; then
    pid=$(cat "$p")
    kill "$pid" 2>/dev/null || true
    for i in $(seq 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
    rm -f "$p"
  fi
done
setsid fastcgi-mono-server4 /applications=/:"$ROOT/web/" /socket=tcp:127.0.0.1:9000 </dev/null >"$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
nginx -p "$ROOT/web/" -c nginx.conf -e "$RUN/nginx-error.log"
for i in $(seq 120); do
  code=$(curl -s -o /dev/null -w '%{http_code}' -u 'DOMAIN\start:x' http://127.0.0.1:8080/default.aspx || true)
  [ "$code" = 200 ] && { echo "site up on http://127.0.0.1:8080/"; exit 0; }
  sleep 1
done
echo "site did not answer; see $RUN/fastcgi.log" >&2
exit 1
