#!/usr/bin/env bash
# ./run.sh serve: build and serve the site at http://127.0.0.1:8080/ until stopped.
# ./run.sh test:  build, start the site on 127.0.0.1:8080, run the tests, stop the site.
set -euo pipefail
cd "$(dirname "$0")"
here=$PWD
packages="mono-complete libmono-microsoft-web-infrastructure1.0-cil mono-fastcgi-server4 nginx-light openssl"
dpkg -s $packages >/dev/null 2>&1 || { apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y $packages; }

# jQuery from npm, and a throwaway calendar key (the deployment supplies its own), both untracked
mkdir -p obj src/Scripts
if [ ! -f src/Scripts/jquery.min.js ]; then
    npm install --no-save --prefix obj/npm jquery@3.7.1
    cp obj/npm/node_modules/jquery/dist/jquery.min.js src/Scripts/
fi
if [ ! -f src/Scripts/MyGA-privatekey.p12 ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -subj /CN=ctv-calendar -days 3650 -keyout obj/key.pem -out obj/cert.pem
    openssl pkcs12 -export -legacy -in obj/cert.pem -inkey obj/key.pem -out src/Scripts/MyGA-privatekey.p12 -passout pass:YOUR_KEY_FILE_PASSWORD
fi
dotnet build Back.csproj -c Release
# The site keeps its data in memory: the images of an earlier run belong to nothing
rm -rf /var/tmp/back-uploads src/uploadify

mkdir -p obj/nginx
cat > obj/nginx/nginx.conf <<CONF
user root;
pid $here/obj/nginx/nginx.pid;
error_log $here/obj/nginx/error.log;
events {}
http {
    access_log off;
    client_body_temp_path $here/obj/nginx;
    fastcgi_temp_path $here/obj/nginx;
    client_max_body_size 20m;
    server {
        listen 127.0.0.1:8080;
        root $here/src;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF
fastcgi-mono-server4 /applications=/:"$here/src" /socket=tcp:127.0.0.1:9000 > obj/site.log 2>&1 &
site=$!
nginx -c "$here/obj/nginx/nginx.conf" -g "daemon off;" &
web=$!
trap 'kill $web $site 2>/dev/null || true' EXIT
echo "Site at http://127.0.0.1:8080/ (log: obj/site.log)"
if [ "${1:-serve}" = test ]; then
    for i in $(seq 90); do curl -s -o /dev/null http://127.0.0.1:8080/dang-nhap && break; sleep 2; done
    status=0
    SITE_LOG="$here/obj/site.log" dotnet test tests/Back.Tests.csproj 2>&1 | tee obj/test.log || status=$?
    sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\).*/\2 passed, \1 failed/p' obj/test.log
    exit $status
else
    wait $site
fi
