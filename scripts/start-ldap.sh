#!/bin/bash
# Starts the directory stand-in (slapd with stubs/ldap) on 127.0.0.1:3890 when it is not running; seeds it when new.
ROOT=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
RUN=$ROOT/.run/ldap
PORT=3890
if [ -f "$RUN/slapd.pid" ] && kill -0 "$(cat "$RUN/slapd.pid")" 2>/dev/null; then exit 0; fi
[ -x /usr/sbin/slapd ] && command -v ldapsearch >/dev/null || DEBIAN_FRONTEND=noninteractive apt-get install -y slapd ldap-utils || exit 1
mkdir -p "$RUN"
sed -e "s|@LDAP@|$ROOT/stubs/ldap|g" -e "s|@RUN@|$RUN|g" "$ROOT/stubs/ldap/slapd.conf" > "$RUN/slapd.conf"
if [ ! -d "$RUN/data" ]; then
    mkdir -p "$RUN/data"
    /usr/sbin/slapadd -q -f "$RUN/slapd.conf" -l "$ROOT/stubs/ldap/seed.ldif" || { rm -rf "$RUN/data"; exit 1; }
fi
/usr/sbin/slapd -f "$RUN/slapd.conf" -h "ldap://127.0.0.1:$PORT/" || exit 1
for i in $(seq 50); do
    ldapsearch -x -H "ldap://127.0.0.1:$PORT" -b "" -s base >/dev/null 2>&1 && exit 0
    sleep 0.2
done
echo "slapd did not answer on 127.0.0.1:$PORT" >&2
exit 1
