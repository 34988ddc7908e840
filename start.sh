#!/usr/bin/env bash
# Serves src/Site at http://127.0.0.1:8080/ through nginx and fastcgi-mono-server4, on MariaDB; stops all three when it ends.
cd "$(dirname "$0")" || exit 1
PATH=$PATH:/usr/sbin
mkdir -p var/log var/tmp
db=(--no-defaults --datadir="$PWD/var/db" --user="$(id -un)" --lower-case-table-names=1)
if [ ! -d var/db ]; then
    new=1
    mariadb-install-db "${db[@]}" --auth-root-authentication-method=normal --skip-test-db >var/log/install.log || exit 1
fi
mariadbd "${db[@]}" --socket="$PWD/var/mysql.sock" --bind-address=127.0.0.1 --port=3306 2>var/log/mariadb.log &
pids=$!
trap 'kill $pids 2>/dev/null; wait' EXIT
trap exit INT TERM
until mariadb-admin -S var/mysql.sock -uroot ping >/dev/null 2>&1; do
    kill -0 $pids 2>/dev/null || { cat var/log/mariadb.log; exit 1; }
    sleep 0.5
done
if [ -n "$new" ]; then
    { echo "CREATE DATABASE pos; USE pos;"; cat db/schema.sql
      echo "CREATE USER posweb IDENTIFIED BY 'posweb'; GRANT ALL ON pos.* TO posweb;"; } | mariadb -S var/mysql.sock -uroot || exit 1
fi
fastcgi-mono-server4 --applications=/:"$PWD/src/Site" --socket=tcp:127.0.0.1:9000 &
pids="$pids $!"
nginx -p "$PWD/" -c conf/nginx.conf &
pids="$pids $!"
echo "Serving http://127.0.0.1:8080/Preferences/manage_paymenttype.aspx"
wait -n
