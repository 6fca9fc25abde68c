#!/usr/bin/env bash
# Starts MaxBlox on this machine, everything bound to 127.0.0.1:
#   MariaDB (the stand-in for SQL Server) if it is not running, the database `maxblox` from db/ if missing,
#   the site built into src/bin/ if not built, fastcgi-mono-server4 serving src/ and nginx in front of it.
# Stop it with stop.sh.
set -e
cd "$(dirname "$0")"
ROOT=$(pwd)
PORT=${MAXBLOX_PORT:-8080}
FCGI_PORT=${MAXBLOX_FCGI_PORT:-9001}
RUN=${MAXBLOX_RUN:-/tmp/maxblox}
mkdir -p $RUN

# MariaDB, in SQL Server flavour (sql_mode MSSQL plus STRICT_ALL_TABLES)
if ! mariadb-admin ping --silent >/dev/null 2>&1; then
    [ -d /var/lib/mysql/mysql ] || mariadb-install-db --user=mysql >$RUN/mariadb-install.log 2>&1
    mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
    setsid mariadbd --user=mysql --bind-address=127.0.0.1 --port=3306 \
        --sql-mode=MSSQL,STRICT_ALL_TABLES >$RUN/mariadb.log 2>&1 < /dev/null &
    echo $! > $RUN/mariadb.pid
    for i in $(seq 60); do mariadb-admin ping --silent >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb -e "SET GLOBAL sql_mode='MSSQL,STRICT_ALL_TABLES'"
mariadb -e "use maxblox" >/dev/null 2>&1 || bash db/load.sh

# the site
dotnet build MaxBlox.csproj -nologo -v q
mkdir -p src/App_Data

# fastcgi-mono-server4 serving src/
if [ ! -f $RUN/fcgi.pid ] || ! kill -0 "$(cat $RUN/fcgi.pid)" 2>/dev/null; then
    mkdir -p $RUN/tmp   # Mono's compile folder, one per instance
    TMPDIR=$RUN/tmp setsid fastcgi-mono-server4 --applications=/:$ROOT/src --socket=tcp:127.0.0.1:$FCGI_PORT \
        >$RUN/fcgi.log 2>&1 < /dev/null &
    echo $! > $RUN/fcgi.pid
fi

# nginx passing every request to it
cat > $RUN/nginx.conf <<NGINX
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 64; }
http {
    access_log off;
    client_body_temp_path $RUN/body;
    fastcgi_temp_path $RUN/fastcgi;
    server {
        listen 127.0.0.1:$PORT;
        root $ROOT/src;
        location = / { return 302 /Login.aspx; }
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
NGINX
if [ -f $RUN/nginx.pid ] && kill -0 "$(cat $RUN/nginx.pid)" 2>/dev/null; then
    nginx -c $RUN/nginx.conf -s reload
else
    nginx -c $RUN/nginx.conf
fi

# wait for the first page (Mono compiles the pages on first use)
for i in $(seq 120); do
    curl -s -o /dev/null -m 60 http://127.0.0.1:$PORT/Login.aspx && break
    sleep 1
done
echo "MaxBlox is up at http://127.0.0.1:$PORT/  (administrator: admin / admin)"
