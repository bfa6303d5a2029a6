#!/bin/bash
# Builds the site and serves it on http://127.0.0.1:PORT/ (default 8080): Debian's
# mono-fastcgi-server4 runs this folder, nginx in front passes every request to it.
set -e
cd "$(dirname "$0")"
PORT=${1:-8080}
dotnet build WebApplication1.csproj -nologo -v q
RUN=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$RUN"' EXIT
cat > "$RUN/nginx.conf" <<CONF
daemon off;
user root;
pid $RUN/nginx.pid;
error_log $RUN/error.log;
events {}
http {
    access_log off;
    client_max_body_size 0;
    client_body_temp_path $RUN/body;
    fastcgi_temp_path $RUN/fastcgi;
    server {
        listen 127.0.0.1:$PORT;
        root $PWD;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass unix:$RUN/fastcgi.sock;
        }
    }
}
CONF
fastcgi-mono-server4 /applications=/:. /socket=unix /filename=$RUN/fastcgi.sock &
nginx -c "$RUN/nginx.conf" -e "$RUN/error.log" &
trap 'exit 0' TERM INT
wait -n
