# Re-creates the shared database from schema.sql.
. "$(dirname "$0")/env.sh"
# Waits for a lock that the site may still hold, as the tests' own connections do (Default Timeout=30).
sqlite3 -cmd ".timeout 30000" "$DB" < "$ROOT/web/App_Data/schema.sql"
