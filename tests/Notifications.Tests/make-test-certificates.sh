#!/usr/bin/env bash
# Makes the certificate files the notification tests' configuration (App.config) points at:
# a test CA, a TLS server certificate for the RabbitMQ server, a client certificate for the
# connector's TLS login, and two data encryption certificates (two keys) for the encrypted
# serializer. Files that are there already are kept.
set -euo pipefail

TLS_DIR="${NOTIFICATIONS_TLS_DIR:-/tmp/velnolin-notifications-tls}"
CLIENT_CN="notifications-test-client"
PFX_PASSWORD="notifications-test"

command -v openssl >/dev/null 2>&1 || { apt-get update; DEBIAN_FRONTEND=noninteractive apt-get install -y openssl; }

mkdir -p "$TLS_DIR"
cd "$TLS_DIR"

# Mono reads PKCS#12 files only with the older SHA1/3DES protection.
export_pfx() {
  openssl pkcs12 -export -inkey "$1.key" -in "$1.pem" -passout "pass:$PFX_PASSWORD" \
    -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 -out "$1.pfx"
}

# issue NAME SUBJECT EXTENSIONS
issue() {
  printf '%b\n' "$3" > "$1.ext"
  openssl req -newkey rsa:2048 -nodes -subj "$2" -keyout "$1.key" -out "$1.csr" >/dev/null 2>&1
  openssl x509 -req -in "$1.csr" -CA ca.pem -CAkey ca.key -CAcreateserial -days 30 \
    -extfile "$1.ext" -out "$1.pem" >/dev/null 2>&1
}

if [ ! -f ca.pem ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 30 -subj "/CN=Notifications Test CA" \
    -keyout ca.key -out ca.pem >/dev/null 2>&1
fi
if [ ! -f server.pem ]; then
  issue server "/CN=localhost" "basicConstraints=CA:FALSE\nkeyUsage=digitalSignature,keyEncipherment\nextendedKeyUsage=serverAuth\nsubjectAltName=DNS:localhost,IP:127.0.0.1"
fi
if [ ! -f client.pfx ]; then
  issue client "/CN=$CLIENT_CN" "basicConstraints=CA:FALSE\nkeyUsage=digitalSignature,keyEncipherment\nextendedKeyUsage=clientAuth"
  export_pfx client
fi
for key in data-a data-b; do
  if [ ! -f "$key.pfx" ]; then
    issue "$key" "/CN=Notifications Test Data Encryption $key" "basicConstraints=CA:FALSE\nkeyUsage=keyEncipherment,dataEncipherment"
    export_pfx "$key"
  fi
done
chmod 644 ./*.pem ./*.key ./*.pfx
echo "Test certificates in $TLS_DIR"
