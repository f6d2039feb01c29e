#!/usr/bin/env bash
# Stand-in for the DB2 server: starts a PostgreSQL server on 127.0.0.1:50000 with the database
# SAMPLE, the user db2admin (password db2admin), the DB2 catalog the extension reads
# (catalog.sql) and the SAMPLE data (sample.sql), made anew at each start; a second database,
# TARGET, with the catalog and the user's empty schema, to deploy to. Does nothing when it is
# already running.
set -eu
here=$(cd "$(dirname "$0")" && pwd)
data=${DB2_SERVER_DATA:-/tmp/db2-server}
bin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
run() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }
if "$bin/pg_isready" -q -h 127.0.0.1 -p 50000; then exit 0; fi
rm -rf "$data"
mkdir -p "$data"
if [ "$(id -u)" = 0 ]; then chown postgres "$data"; fi
run "$bin/initdb" -D "$data" -U postgres -A trust >/dev/null
run "$bin/pg_ctl" -D "$data" -l "$data/server.log" -o "-c listen_addresses=127.0.0.1 -p 50000 -k /tmp" -w start >/dev/null
psql() { run "$bin/psql" -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p 50000 "$@"; }
psql -U postgres -d postgres -c "CREATE ROLE db2admin LOGIN SUPERUSER PASSWORD 'db2admin'" -c 'CREATE DATABASE "SAMPLE" OWNER db2admin' -c 'CREATE DATABASE "TARGET" OWNER db2admin'
psql -U db2admin -d SAMPLE -f "$here/catalog.sql"
psql -U db2admin -d SAMPLE -f "$here/sample.sql"
psql -U db2admin -d TARGET -f "$here/catalog.sql" -c "CREATE SCHEMA db2admin AUTHORIZATION db2admin"
echo "DB2 replacement running on 127.0.0.1:50000 (databases SAMPLE and TARGET)"
