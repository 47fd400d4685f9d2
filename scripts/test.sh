# Builds everything, starts the services the tests use and runs all tests; ends with "N passed, N failed".
# Arguments go to the xunit runner, e.g. -class SendEmailTests.
set -e
. "$(dirname "$0")/env.sh"
if [ -z "$IN_TEST_NETNS" ]; then
  bash "$ROOT/scripts/build.sh"
  # The services and tests run in a network namespace with loopback alone, where this host's address, to which
  # the pages send their UDP datagrams, is 127.0.0.1.
  IN_TEST_NETNS=1 exec unshare -n bash "$0" "$@"
fi
ip link set lo up
# Directory and print servers left by an earlier run are in another namespace, out of reach: stop them.
old="$ROOT/stubs/cups/cupsd.conf|$ROOT/.run/ldap/slapd.conf"
pkill -f "$old" && for i in $(seq 50); do pgrep -f "$old" >/dev/null || break; sleep 0.2; done
bash "$ROOT/scripts/start-site.sh"
bash "$ROOT/scripts/start-ldap.sh"
runner=$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48)
# Without an app domain nothing is unloaded after the tests (Mono's unload can hang the runner), but the runner's
# folder and config file are the tests' own: run a copy in tests/bin with Tests.dll.config as its config.
cp "$runner"/xunit.console.exe "$runner"/xunit.runner.*.dll "$ROOT/tests/bin/"
cp "$ROOT/tests/bin/Tests.dll.config" "$ROOT/tests/bin/xunit.console.exe.config"
set +e
mono "$ROOT/tests/bin/xunit.console.exe" "$ROOT/tests/bin/Tests.dll" -noappdomain -xml "$ROOT/.run/results.xml" "$@"
rc=$?
set -e
python3 - "$ROOT/.run/results.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find('assembly')
print("%s passed, %s failed, %s skipped" % (a.get('passed'), int(a.get('failed')) + int(a.get('errors')), a.get('skipped')))
PY
exit $rc
