# Sourced by the start scripts (001_WebAdmin/start, stubs/listings/start). serve SITE PORT RUN serves
# the ASP.NET application folder SITE on 127.0.0.1:PORT with nginx in front of fastcgi-mono-server4
# (Debian's xsp4 crashes on this Mono); RUN is a writable folder for their config, pid and logs.
# The two processes are added to the caller's pids.
serve() {
  local site="$1" port="$2" run="$3" fcgi=$(($2 + 1000))
  mkdir -p "$run"
  cat > "$run/nginx.conf" <<CONF
daemon off;
worker_processes 1;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 64; }
http {
  access_log off;
  client_body_temp_path $run/body; fastcgi_temp_path $run/fastcgi;
  proxy_temp_path $run/proxy; uwsgi_temp_path $run/uwsgi; scgi_temp_path $run/scgi;
  include /etc/nginx/mime.types;
  server {
    listen 127.0.0.1:$port;
    root $site;
    index Default.aspx;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$fcgi;
    }
  }
}
CONF
  MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$fcgi > "$run/fastcgi.log" 2>&1 &
  pids+=($!)
  nginx -c "$run/nginx.conf" &
  pids+=($!)
}
