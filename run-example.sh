#!/usr/bin/env bash
# Builds the library and serves the example site (or the site folder given second) on
# 127.0.0.1:PORT (8080 when not given) with fastcgi-mono-server4 on PORT + 1000 behind nginx, in
# the foreground.
set -e
cd "$(dirname "$0")"
port=${1:-8080}
site=$(realpath "${2:-example}")
dotnet build src -nologo -v q
mkdir -p "$site/bin"
cp src/bin/Debug/net48/IxraNo.DotNetNukeResXBuildProvider.dll src/bin/Debug/net48/DotNetNuke.dll "$site/bin/"

run=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$run"' EXIT
trap 'exit' INT TERM
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
  access_log off;
  client_body_temp_path $run; fastcgi_temp_path $run; proxy_temp_path $run; uwsgi_temp_path $run; scgi_temp_path $run;
  server {
    listen 127.0.0.1:$port;
    root $site;
    location / {
      fastcgi_pass 127.0.0.1:$((port + 1000));
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
    }
  }
}
CONF
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$((port + 1000)) &
nginx -c "$run/nginx.conf" &
echo "Serving $site on http://127.0.0.1:$port/Default.aspx"
wait
