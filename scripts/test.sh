# Builds everything, starts the services the tests use and runs all tests; ends with "N passed, N failed".
# Arguments go to the xunit runner, e.g. -class SendEmailTests.
set -e
. "$(dirname "$0")/env.sh"
bash "$ROOT/scripts/build.sh"
bash "$ROOT/scripts/start-site.sh"
bash "$ROOT/scripts/start-ldap.sh"
runner=$(ls -d ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48)
set +e
mono "$runner/xunit.console.exe" "$ROOT/tests/bin/Tests.dll" -noshadow -xml "$ROOT/.run/results.xml" "$@"
rc=$?
set -e
python3 - "$ROOT/.run/results.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find('assembly')
print("%s passed, %s failed, %s skipped" % (a.get('passed'), int(a.get('failed')) + int(a.get('errors')), a.get('skipped')))
PY
exit $rc
