# Sourced by the other scripts: the settings the programs read from the registry (kept in files by
# Mono under MONO_REGISTRY_PATH) and the shared database, made from schema.sql when missing.
ROOT=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
export ROOT MONO_REGISTRY_PATH=$ROOT/.run/registry MONO_IOMAP=all
export CUPS_SERVER=127.0.0.1:6310 LD_LIBRARY_PATH=$ROOT/web/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}
DB=$ROOT/web/App_Data/print.db
mkdir -p "$ROOT/.run/exe" "$MONO_REGISTRY_PATH/LocalMachine/software/sentinel/settings"
values=$MONO_REGISTRY_PATH/LocalMachine/software/sentinel/settings/values.xml
if [ ! -f "$values" ]; then
  cat > "$values" <<XML
<values>
<value name="DbConnectionString" type="string">Provider=SQLite;Data Source=$DB</value>
<value name="ExePath" type="string">$ROOT/.run/exe/</value>
</values>
XML
fi
[ -f "$DB" ] || sqlite3 "$DB" < "$ROOT/web/App_Data/schema.sql"
