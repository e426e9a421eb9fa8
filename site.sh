#!/usr/bin/env bash
# `bash site.sh`: build and serve the site on 127.0.0.1:8080 until Ctrl-C.
# `bash site.sh test`: the same with the tests' copies of the site beside it; runs the tests and stops.
set -eu
ROOT=$(cd "$(dirname "$0")" && pwd)
RUN=$ROOT/.run
XUNIT=${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
pids=()
trap '[ ${#pids[@]} -eq 0 ] || kill "${pids[@]}" 2>/dev/null; wait' EXIT
trap 'exit 130' INT TERM
rm -rf "$RUN" && mkdir -p "$RUN/rabbit"
dotnet build "$ROOT/src/Site.csproj" -nologo -v q
[ "${1:-}" != test ] || dotnet build "$ROOT/tests/Tests.csproj" -nologo -v q

# MariaDB, fresh, with the schema; T-SQL strings take no backslash escapes.
mariadb-install-db --no-defaults --user=root --datadir="$RUN/db" >/dev/null
mariadbd --no-defaults --user=root --datadir="$RUN/db" --bind-address=127.0.0.1 --port=13306 \
    --socket="$RUN/db.sock" --pid-file="$RUN/db.pid" --sql-mode=NO_BACKSLASH_ESCAPES 2>"$RUN/db.log" & pids+=($!)
until mariadb-admin --socket="$RUN/db.sock" ping >/dev/null 2>&1; do sleep 0.2; done
mariadb --socket="$RUN/db.sock" < "$ROOT/stubs/schema.sql"

# RabbitMQ, which carries System.Messaging's queues.
export HOME=$RUN/rabbit RABBITMQ_MNESIA_BASE=$RUN/rabbit RABBITMQ_LOG_BASE=$RUN/rabbit RABBITMQ_PID_FILE=$RUN/rabbit/pid \
    RABBITMQ_ENABLED_PLUGINS_FILE=$RUN/rabbit/plugins RABBITMQ_NODE_IP_ADDRESS=127.0.0.1 ERL_EPMD_ADDRESS=127.0.0.1
epmd & pids+=($!)
/usr/lib/rabbitmq/bin/rabbitmq-server >/dev/null & pids+=($!)
/usr/lib/rabbitmq/bin/rabbitmqctl wait "$RABBITMQ_PID_FILE" >/dev/null

# The tests' copies: port, name, and the one setting their web.config changes.
apps=*:8080:/:$ROOT
ports=8080
copy() {
    mkdir -p "$RUN/$2" && ln -s "$ROOT"/{bin,UserControls,Pages,stubs} "$RUN/$2"
    sed "s|key=\"$3\" value=\"[^\"]*\"|key=\"$3\" value=\"$4\"|" "$ROOT/web.config" > "$RUN/$2/web.config"
    apps=$apps,*:$1:/:$RUN/$2 ports="$ports $1"
}
if [ "${1:-}" = test ]; then
    copy 8081 odin_n LOGIN_THROUGH_ODIN_STATUS N
    copy 8082 odin_x LOGIN_THROUGH_ODIN_STATUS X
    copy 8083 livezilla LIVEZILLA_SUPPORT ON
    copy 8084 dberror OC_PROFILE_DB_CONN_STRING "Server=127.0.0.1;Port=13306;Database=NoSuchDb;User ID=ft;Password=ft"
fi
fastcgi-mono-server4 --applications="$apps" --socket=unix --filename="$RUN/fcgi.sock" >"$RUN/fcgi.log" 2>&1 & pids+=($!)
cat > "$RUN/nginx.conf" <<CONF
daemon off; user root; pid $RUN/nginx.pid; error_log $RUN/nginx.log;
events {}
http {
    access_log off;
    server {
        $(for p in $ports; do echo "listen 127.0.0.1:$p;"; done)
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass unix:$RUN/fcgi.sock;
        }
    }
}
CONF
nginx -c "$RUN/nginx.conf" -p "$RUN" & pids+=($!)
until [ -S "$RUN/fcgi.sock" ]; do sleep 0.2; done
echo "Sign in at http://127.0.0.1:8080/Login.aspx"
if [ "${1:-}" = test ]; then SITE_ROOT=$ROOT mono "$XUNIT" "$ROOT/tests/bin/Tests.dll"; else wait; fi
