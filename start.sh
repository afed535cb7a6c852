#!/bin/bash
# Builds the site and starts PostgreSQL, RabbitMQ, smtp-sink, fastcgi-mono-server4 and nginx (run as root).
# The page is then at http://127.0.0.1:8080/src/frmNewUserRegistrationS.aspx
set -e
cd "$(dirname "$0")"
SITE=$(pwd)
mkdir -p Logs Mail
dotnet build LORVETRO/LORVETRO.csproj -nologo -v q

service postgresql start
if ! su postgres -c "psql -tAc \"SELECT 1 FROM pg_database WHERE datname = 'webadmin'\"" | grep -q 1; then
    su postgres -c "psql -q -c \"CREATE ROLE webadmin LOGIN PASSWORD 'webadmin'\""
    su postgres -c "createdb -O webadmin webadmin"
    PGPASSWORD=webadmin psql -q -h 127.0.0.1 -U webadmin -d webadmin -v ON_ERROR_STOP=1 -f Database/WebAdmin.sql
fi

rabbitmqctl status > /dev/null 2>&1 || service rabbitmq-server start

# the mail server and SMS gateway: each mail lands as a file in Mail/
pkill -x smtp-sink || true
smtp-sink -u root -d "$SITE/Mail/%H%M%S." 127.0.0.1:2525 10 > Logs/smtp-sink.log 2>&1 < /dev/null &

pkill -f fastcgi-mono-server4 || true
pkill -f "nginx: master process nginx -p" || true
sleep 1
export MONO_MESSAGING_PROVIDER=Mono.Messaging.RabbitMQ.RabbitMQMessagingProvider,Mono.Messaging.RabbitMQ
nohup fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:9000 > Logs/fastcgi.log 2>&1 < /dev/null &
nginx -p "$SITE/" -c nginx.conf

for i in $(seq 1 60); do
    curl -sf -o /dev/null http://127.0.0.1:8080/src/frmNewUserRegistrationS.aspx && exit 0
    sleep 2
done
echo "the page did not answer" >&2
exit 1
