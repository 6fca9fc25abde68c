#!/usr/bin/env bash
# Stops what start.sh started: nginx, fastcgi-mono-server4 and MariaDB (if start.sh started it).
RUN=${MAXBLOX_RUN:-/tmp/maxblox}
[ -f $RUN/nginx.pid ] && nginx -c $RUN/nginx.conf -s stop 2>/dev/null
for p in fcgi mariadb; do
    if [ -f $RUN/$p.pid ]; then
        kill "$(cat $RUN/$p.pid)" 2>/dev/null
        for i in $(seq 30); do kill -0 "$(cat $RUN/$p.pid)" 2>/dev/null || break; sleep 1; done
        rm -f $RUN/$p.pid
    fi
done
exit 0
