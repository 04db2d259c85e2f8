#!/usr/bin/env bash
# Builds the library and runs every test, as root on a Debian machine: installs the packages
# that are missing, starts MariaDB with the database the tests and the example use, builds the
# serial-line and user32 stand-ins in stubs/, then builds the example and runs the tests under Mono
# in an Xvfb display with the window manager openbox.
set -euo pipefail
cd "$(dirname "$0")"

missing=()
for package in mono-complete xvfb socat mariadb-server unixodbc odbc-mariadb \
               openbox libx11-dev libxtst-dev x11-utils; do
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
# Mono looks "user32.dll" up as libuser32.dll.so and "User32.dll" as libUser32.dll.so.
gcc -shared -fPIC -O2 -Wall -o stubs/libuser32.dll.so stubs/user32.c -lX11 -lXtst
cp stubs/libuser32.dll.so stubs/libUser32.dll.so

export MONO_IOMAP=all
dotnet build example
# openbox gives the focus to the newest window; the tests start once it is up, and it stops with them.
xvfb-run -a env LD_LIBRARY_PATH="$PWD/stubs" bash -c '
    openbox 2>/dev/null &
    trap "kill $!; wait $!" EXIT
    for _ in $(seq 100); do xprop -root _NET_SUPPORTING_WM_CHECK | grep -q window && break; sleep 0.1; done
    LD_PRELOAD="$PWD/stubs/libptymodem.so" dotnet test tests'
