#!/usr/bin/env bash
# Builds the site and starts it on 127.0.0.1:$PORT (default: a free port): nginx in front of
# mono-fastcgi-server4, with src/ as the application. The sample content in stubs/ is copied into
# src/App_Data and src/Documents (both untracked) at every start; mails land in src/App_Data/Mail.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
run="$root/.run"

free_port() {
  local p
  for p in $(shuf -i 20000-60000 -n 50); do
    (echo >/dev/tcp/127.0.0.1/$p) 2>/dev/null || { echo $p; return; }
  done
  return 1
}
port=${PORT:-$(free_port)}
fcgi_port=$(free_port)

dotnet build "$root/src/EPiServer.Municipality.csproj" -nologo -v q

rm -rf "$run" "$root/src/App_Data" "$root/src/Documents"
mkdir -p "$run" "$root/src/App_Data/Mail"
cp -r "$root/stubs/App_Data/." "$root/src/App_Data/"
cp -r "$root/stubs/Documents" "$root/src/Documents"

cat > "$run/nginx.conf" <<CONF
daemon off;
worker_processes 1;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 64; }
http {
  access_log off;
  client_body_temp_path $run/client_body;
  fastcgi_temp_path $run/fastcgi;
  proxy_temp_path $run/proxy;
  uwsgi_temp_path $run/uwsgi;
  scgi_temp_path $run/scgi;
  server {
    listen 127.0.0.1:$port;
    root $root/src;
    index Default.aspx;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$fcgi_port;
    }
  }
}
CONF

cd "$root/src"
fastcgi-mono-server4 /applications=/:"$root/src" /socket=tcp:127.0.0.1:$fcgi_port > "$run/fastcgi.log" 2>&1 &
fcgi=$!
nginx -c "$run/nginx.conf" &
web=$!
trap 'kill $web $fcgi 2>/dev/null' EXIT INT TERM
echo "Site: http://127.0.0.1:$port/"
echo "http://127.0.0.1:$port/" > "$run/url"
wait -n $web $fcgi
