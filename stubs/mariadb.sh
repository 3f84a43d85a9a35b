#!/usr/bin/env bash
# Stand-in for the Oracle database: starts MariaDB on this machine (loopback), creates the database
# and the user of DBPrivemex, and loads the schema and TO_DATE. Running it again does no harm.
set -e
cd "$(dirname "$0")/.."
if ! mysqladmin ping --silent >/dev/null 2>&1; then
    service mariadb start >/dev/null
fi
mysql -uroot <<'SQL'
CREATE DATABASE IF NOT EXISTS privemex;
CREATE USER IF NOT EXISTS 'traductor'@'%' IDENTIFIED BY 'traductor';
GRANT ALL ON privemex.* TO 'traductor'@'%';
SQL
mysql -uroot privemex < db/privemex.sql
mysql -uroot privemex --delimiter='$$' < stubs/to_date.sql
