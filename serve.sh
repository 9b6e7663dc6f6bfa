#!/bin/bash
# Serves a built site folder (default src) on 127.0.0.1:PORT (default 8080): nginx in front of
# Debian's fastcgi-mono-server4 on PORT+1, the SQLite database made from its schema when missing.
site=$(realpath "${1:-src}")
port=${2:-8080}
conf=$(mktemp -d)
mkdir -p "$site/Videos"
[ -f "$site/App_Data/UserVideo.db" ] || sqlite3 "$site/App_Data/UserVideo.db" < "$site/App_Data/schema.sql"
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$((port + 1)) &
cat > "$conf/nginx.conf" <<CONF
daemon off;
pid $conf/nginx.pid;
error_log $conf/error.log;
events {}
http {
    access_log off;
    client_max_body_size 100m;
    server {
        listen 127.0.0.1:$port;
        root $site;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$((port + 1));
        }
    }
}
CONF
exec nginx -p "$conf" -c "$conf/nginx.conf"
