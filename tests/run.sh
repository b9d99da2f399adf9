#!/usr/bin/env bash
# Installs what the tests need, starts MariaDB and an FTP server on 127.0.0.1, then runs the tests.
set -euo pipefail
cd "$(dirname "$0")/.."
export DEBIAN_FRONTEND=noninteractive
# Korean file names: Mono and the FTP server both need a UTF-8 locale
export LANG=C.UTF-8

need=()
command -v mono >/dev/null || need+=(mono-devel)
[[ -x /usr/sbin/mariadbd ]] || need+=(mariadb-server)
/usr/bin/python3 -c 'import pyftpdlib' 2>/dev/null || need+=(python3-pyftpdlib)
if ((${#need[@]})); then
    apt-get update -qq
    apt-get install -y -qq "${need[@]}" >/dev/null
fi

if ! mariadb-admin ping >/dev/null 2>&1; then
    mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
    (mariadbd-safe >/dev/null 2>&1 &)
    for _ in $(seq 60); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb -e "CREATE DATABASE IF NOT EXISTS mivarel CHARACTER SET utf8mb4;
    CREATE USER IF NOT EXISTS 'mivarel'@'%' IDENTIFIED BY 'mivarel';
    GRANT ALL ON mivarel.* TO 'mivarel'@'%';"
mariadb mivarel < db/schema.sql

store=$(mktemp -d)
mkdir -p "$store/file" "$store/pic"
chmod -R 777 "$store"
/usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p 21 -w -d "$store" -u mivarel -P mivarel >"$store.log" 2>&1 &
ftp=$!
trap 'kill $ftp; rm -rf "$store" "$store.log"' EXIT
for _ in $(seq 30); do (exec 3<>/dev/tcp/127.0.0.1/21) 2>/dev/null && break; sleep 0.5; done

export WEBHARD_ROOT="$store"
dotnet test MIVAREL.slnx
