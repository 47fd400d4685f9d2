# Re-creates the shared database from schema.sql.
. "$(dirname "$0")/env.sh"
sqlite3 "$DB" < "$ROOT/web/App_Data/schema.sql"
