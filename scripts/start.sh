#!/usr/bin/env bash
# Starts the service with its stand-ins: PostgreSQL, the Portfolio stand-in on 127.0.0.1:5081,
# fastcgi-mono-server4 on 127.0.0.1:9081 with src/ as the web root, and nginx on 127.0.0.1:8081 in front.
cd "$(dirname "$0")/.."
. scripts/common.sh
start_database
build
start_portfolio

fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9081 > "$RUN_DIR/fastcgi.log" 2>&1 &
PIDS+=($!)

cat > "$RUN_DIR/nginx.conf" <<CONF
daemon off;
pid $RUN_DIR/nginx.pid;
error_log $RUN_DIR/nginx-error.log;
events {}
http {
  access_log $RUN_DIR/nginx-access.log;
  client_body_temp_path $RUN_DIR/nginx-body;
  fastcgi_temp_path $RUN_DIR/nginx-fastcgi;
  proxy_temp_path $RUN_DIR/nginx-proxy;
  uwsgi_temp_path $RUN_DIR/nginx-uwsgi;
  scgi_temp_path $RUN_DIR/nginx-scgi;
  server {
    listen 127.0.0.1:8081;
    root $PWD/src;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
      fastcgi_pass 127.0.0.1:9081;
    }
  }
}
CONF
echo "Back end on http://127.0.0.1:8081/ (Ctrl-C stops it)"
nginx -c "$RUN_DIR/nginx.conf"
