#!/bin/bash
# Serves the IPMAN web application: builds it, creates its database from db/ipman.sql when missing,
# and runs fastcgi-mono-server4 behind nginx on 127.0.0.1 until stopped.
# SITE_DIR (default IPMAN/src), WEB_PORT (default 8080) and FCGI_PORT (default 9000) may be set.
set -e
cd "$(dirname "$0")/.."
SITE=$(realpath "${SITE_DIR:-IPMAN/src}")
PORT=${WEB_PORT:-8080}
FCGI=${FCGI_PORT:-9000}
[ -n "$SITE_DIR" ] || dotnet build --disable-build-servers -nologo -v q IPMAN/src/IPMAN/IPMAN.csproj
[ -f "$SITE/db/ipman.db" ] || sqlite3 "$SITE/db/ipman.db" < "$SITE/db/ipman.sql"
RUN=$(mktemp -d)
cat > "$RUN/nginx.conf" <<EOF
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/error.log;
events {}
http {
	access_log off;
	client_body_temp_path $RUN;
	fastcgi_temp_path $RUN;
	server {
		listen 127.0.0.1:$PORT;
		root $SITE;
		location / {
			index index.aspx;
			fastcgi_pass 127.0.0.1:$FCGI;
			include /etc/nginx/fastcgi_params;
			fastcgi_param PATH_INFO "";
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
		}
	}
}
EOF
fastcgi-mono-server4 /socket=tcp:127.0.0.1:$FCGI /applications=/:$SITE &
trap 'kill $! 2>/dev/null; rm -rf "$RUN"' EXIT
nginx -c "$RUN/nginx.conf"
