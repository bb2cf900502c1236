#!/usr/bin/env bash
# Installs and starts the RabbitMQ server the notification tests talk to, on 127.0.0.1, and
# waits until it is ready. The notification connector only connects over TLS with a client
# certificate (SASL EXTERNAL), so besides the plain listener (5672, guest/guest) this turns on the
# TLS listener (5671) with the test CA of make-test-certificates.sh and the EXTERNAL mechanism, and
# adds the connector's virtual host and the user named after the client certificate.
set -euo pipefail

HERE="$(cd "$(dirname "$0")" && pwd)"
TLS_DIR="${NOTIFICATIONS_TLS_DIR:-/tmp/velnolin-notifications-tls}"
CLIENT_CN="notifications-test-client"
VHOST="notifications"

if ! command -v rabbitmq-server >/dev/null 2>&1; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y rabbitmq-server openssl
fi

NOTIFICATIONS_TLS_DIR="$TLS_DIR" bash "$HERE/make-test-certificates.sh"

mkdir -p /etc/rabbitmq
cat > /etc/rabbitmq/rabbitmq.conf <<CONF
listeners.tcp.default = 5672
listeners.ssl.default = 5671
ssl_options.cacertfile = $TLS_DIR/ca.pem
ssl_options.certfile = $TLS_DIR/server.pem
ssl_options.keyfile = $TLS_DIR/server.key
ssl_options.verify = verify_peer
ssl_options.fail_if_no_peer_cert = true
ssl_options.versions.1 = tlsv1.2
ssl_options.versions.2 = tlsv1.1
ssl_options.versions.3 = tlsv1
ssl_cert_login_from = common_name
auth_mechanisms.1 = PLAIN
auth_mechanisms.2 = AMQPLAIN
auth_mechanisms.3 = EXTERNAL
CONF
rabbitmq-plugins enable --offline rabbitmq_auth_mechanism_ssl >/dev/null

# A server that runs already (started before this configuration existed) is restarted.
if rabbitmqctl -q status >/dev/null 2>&1; then
  rabbitmqctl -q stop >/dev/null 2>&1 || true
  for _ in $(seq 1 30); do rabbitmqctl -q status >/dev/null 2>&1 || break; sleep 1; done
fi
rabbitmq-server -detached
ready=0
for _ in $(seq 1 60); do
  if rabbitmqctl -q await_startup >/dev/null 2>&1; then ready=1; break; fi
  sleep 2
done
[ "$ready" = 1 ] || { echo "RabbitMQ did not start" >&2; exit 1; }

rabbitmqctl -q add_vhost "$VHOST" 2>/dev/null || true
rabbitmqctl -q add_user "$CLIENT_CN" "$(openssl rand -hex 16)" 2>/dev/null || true
rabbitmqctl -q clear_password "$CLIENT_CN"
rabbitmqctl -q set_permissions -p "$VHOST" "$CLIENT_CN" ".*" ".*" ".*"
echo "RabbitMQ is ready on 127.0.0.1:5672 and (TLS) 127.0.0.1:5671"
