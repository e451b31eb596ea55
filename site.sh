#!/bin/sh
# ./site.sh start: builds the site, creates its database from db/ when absent, and serves it at
# http://127.0.0.1:8080/ through fastcgi-mono-server4 (127.0.0.1:9000) behind nginx.
# ./site.sh stop: stops both.
set -e
cd "$(dirname "$0")"
RUN=$PWD/.run
if [ "$1" = stop ]; then
    kill $(cat $RUN/nginx.pid $RUN/fastcgi.pid 2>/dev/null) 2>/dev/null || true
    exit 0
fi
dotnet build src -nologo -v q
mkdir -p $RUN site/App_Data
[ -f site/App_Data/MAIN.db ] || cat db/schema.sql db/seed.sql | sqlite3 site/App_Data/MAIN.db
MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:$PWD/site/ /socket=tcp:127.0.0.1:9000 >$RUN/fastcgi.log 2>&1 &
echo $! >$RUN/fastcgi.pid
cat >$RUN/nginx.conf <<CONF
pid $RUN/nginx.pid;
error_log $RUN/nginx.log;
events {}
http {
    access_log off;
    server {
        listen 127.0.0.1:8080;
        root $PWD/site;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF
nginx -c $RUN/nginx.conf
