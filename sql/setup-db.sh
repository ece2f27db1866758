#!/usr/bin/env bash
# Installs Debian's MariaDB server when it is missing, starts it on this machine with
# lower_case_table_names=1 unless it already runs, creates the database and its user,
# and loads sql/schema.sql afresh.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
DB_NAME=${ISOR_DB_NAME:-isor}
DB_USER=${ISOR_DB_USER:-isor}
DB_PASSWORD=${ISOR_DB_PASSWORD:-isor}

if ! command -v mariadbd >/dev/null 2>&1; then
	export DEBIAN_FRONTEND=noninteractive
	apt-get update -qq
	apt-get install -y -qq mariadb-server >/dev/null
fi

if ! mariadb-admin ping --silent >/dev/null 2>&1; then
	# The library's SQL writes some table names in other cases (nam_name, Propertyvalue).
	printf '[mysqld]\nlower_case_table_names = 1\nbind-address = 127.0.0.1\n' \
		> /etc/mysql/mariadb.conf.d/99-isor.cnf
	mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
	(mariadbd-safe >/dev/null 2>&1 &)
	for _ in $(seq 1 60); do
		mariadb-admin ping --silent >/dev/null 2>&1 && break
		sleep 1
	done
fi

mariadb <<SQL
DROP DATABASE IF EXISTS $DB_NAME;
CREATE DATABASE $DB_NAME CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci;
CREATE USER IF NOT EXISTS '$DB_USER'@'localhost' IDENTIFIED BY '$DB_PASSWORD';
CREATE USER IF NOT EXISTS '$DB_USER'@'127.0.0.1' IDENTIFIED BY '$DB_PASSWORD';
GRANT ALL PRIVILEGES ON $DB_NAME.* TO '$DB_USER'@'localhost';
GRANT ALL PRIVILEGES ON $DB_NAME.* TO '$DB_USER'@'127.0.0.1';
SQL
mariadb "$DB_NAME" < "$here/schema.sql"
echo "database $DB_NAME ready"
