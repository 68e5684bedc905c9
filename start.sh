#!/usr/bin/env bash
# Starts the web site 002_WebSite8: ASP.NET on Mono (fastcgi-mono-server4) behind nginx on 127.0.0.1:$PORT
# (default 8080); builds the site first if it is not built, prints the page's address, stops both when stopped.
set -e
root=$(cd "$(dirname "$0")" && pwd)
site=$root/002_WebSite8/src/WebSite8
port=${PORT:-8080}
[ -f "$site/bin/WebSite8.dll" ] || dotnet build "$site" >&2
[ -d "$site/node_modules/jquery" ] || npm ci --prefix "$site" >&2
run=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM
cat > "$run/nginx.conf" <<CONF
daemon off;
user root;
pid $run/nginx.pid;
error_log stderr;
events {}
http {
    include /etc/nginx/mime.types;
    access_log off;
    server {
        listen 127.0.0.1:$port;
        root $site;
        index Default.aspx;
        location /jquery/ { alias $site/node_modules/jquery/dist/; }
        location /stubs/ { alias $root/stubs/; }
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass unix:$run/fastcgi.sock;
        }
    }
}
CONF
fastcgi-mono-server4 --applications=/:"$site" --socket=unix --filename="$run/fastcgi.sock" >&2 &
nginx -c "$run/nginx.conf" -p "$run" &
echo "http://127.0.0.1:$port/Default.aspx"
wait
