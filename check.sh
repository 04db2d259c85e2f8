#!/usr/bin/env bash
# Builds the library and runs every test, as root on a Debian machine: installs the packages
# that are missing, starts MariaDB with the database the tests and the example use, builds the
# serial-line stand-in in stubs/, then builds the example and runs the tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")"

missing=()
for package in mono-complete xvfb socat mariadb-server unixodbc odbc-mariadb; do
    dpkg -s "$package" 2>/dev/null | grep -q '^Status: install ok installed' || missing+=("$package")
done
if [ ${#missing[@]} -gt 0 ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y "${missing[@]}"
fi

if ! mysqladmin ping >/dev/null 2>&1; then
    setsid mysqld_safe --user=mysql </dev/null >/dev/null 2>&1 &
    for _ in $(seq 60); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mysql -u root <<'SQL'
CREATE DATABASE IF NOT EXISTS calnelia;
CREATE USER IF NOT EXISTS 'calnelia'@'localhost' IDENTIFIED BY 'calnelia';
GRANT ALL PRIVILEGES ON calnelia.* TO 'calnelia'@'localhost';
SQL

gcc -shared -fPIC -O2 -Wall -o stubs/libptymodem.so stubs/ptymodem.c -ldl

export MONO_IOMAP=all
dotnet build example
xvfb-run -a env LD_PRELOAD="$PWD/stubs/libptymodem.so" dotnet test tests
