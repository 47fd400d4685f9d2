# Builds every program, the site and the tests.
set -e
. "$(dirname "$0")/env.sh"
cd "$ROOT"
exec 9>/tmp/build.lock; flock 9   # one build at a time
for p in ADGetFullListUsers/ADGetFullListUsers.csproj ComplexSync/ComplexSync.csproj SendEmail/SendEmail.csproj web/Web.csproj tests/Tests.csproj; do
  [ -f "$p" ] && dotnet build -nologo -v q "$p"
done
mkdir -p web/bin && gcc -shared -fPIC -o web/bin/libwinspool.so stubs/winspool/winspool.c -lcups
