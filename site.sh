#!/usr/bin/env bash
# The department master site: ./site.sh start | stop | test
#   start: installs what is missing, builds, starts MariaDB (port 3307), the Mono FastCGI server
#          (port 9001) and nginx on http://127.0.0.1:8080/, and prints the sign-in address.
#   stop:  ends what start started, by the pids it recorded in .run/.
#   test:  start, dotnet test tests/, stop; exits with the tests' status.
set -eu
ROOT=$(cd "$(dirname "$0")" && pwd)
RUN=$ROOT/.run
SOCK=$RUN/mysql.sock

start() {
    local missing=""
    for p in mono-fastcgi-server4 nginx-light mariadb-server; do
        dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
    done
    if [ -n "$missing" ]; then
        apt-get update -qq
        DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing
    fi
    dotnet build "$ROOT/stubs/AjaxControlToolkit" -nologo -v q
    mkdir -p "$RUN/tmp"

    if [ ! -d "$RUN/mysql/mysql" ]; then
        mariadb-install-db --user=root --datadir="$RUN/mysql" >"$RUN/mysql-install.log" 2>&1
    fi
    mariadbd --user=root --datadir="$RUN/mysql" --bind-address=127.0.0.1 --port=3307 --socket="$SOCK" \
        --pid-file="$RUN/mysql.pid" >"$RUN/mysql.log" 2>&1 &
    for _ in $(seq 60); do mariadb-admin --socket="$SOCK" ping >/dev/null 2>&1 && break; sleep 1; done
    mariadb --socket="$SOCK" -uroot -e "CREATE DATABASE IF NOT EXISTS deptmaster;
        CREATE USER IF NOT EXISTS deptmaster@'127.0.0.1' IDENTIFIED BY 'deptmaster';
        GRANT ALL ON deptmaster.* TO deptmaster@'127.0.0.1';"
    mariadb --socket="$SOCK" -uroot deptmaster <"$ROOT/src/App_Data/schema.sql"

    fastcgi-mono-server4 /applications=/:"$ROOT/src" /socket=tcp:127.0.0.1:9001 >"$RUN/fastcgi.log" 2>&1 &
    echo $! >"$RUN/fastcgi.pid"

    cat >"$RUN/nginx.conf" <<CONF
user root;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
    access_log off;
    client_body_temp_path $RUN/tmp;
    fastcgi_temp_path $RUN/tmp;
    server {
        listen 127.0.0.1:8080;
        root $ROOT/src;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9001;
        }
    }
}
CONF
    nginx -c "$RUN/nginx.conf" -p "$RUN"
    for _ in $(seq 120); do
        curl -sf -o /dev/null http://127.0.0.1:8080/frmLogin.aspx && break
        sleep 1
    done
    echo "Sign in at http://127.0.0.1:8080/frmLogin.aspx"
}

stop() {
    for f in nginx fastcgi mysql; do
        [ -f "$RUN/$f.pid" ] && kill "$(cat "$RUN/$f.pid")" 2>/dev/null || true
        rm -f "$RUN/$f.pid"
    done
}

case "${1:-}" in
    start) start ;;
    stop) stop ;;
    test)
        trap stop EXIT
        start
        dotnet test "$ROOT/tests" ;;
    *) echo "usage: $0 start|stop|test" >&2; exit 2 ;;
esac
