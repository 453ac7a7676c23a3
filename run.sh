#!/usr/bin/env bash
# Builds the solution and runs, with this run's certificates and EWS stand-in server:
#   ./run.sh                                                   the example: the login dialog
#   ./run.sh about <title> <version> <support> <buy url> <serial>   the example: the About box
#   ./run.sh test                                              all tests
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
dotnet build "$root/Security.sln" -nologo -v q

run=$(mktemp -d)
pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true; rm -rf "$run"' EXIT
# %LOCALAPPDATA% and the application data folder (XDG_CONFIG_HOME under Mono): the tests' own for
# each run; the example's in .run/, kept between starts.
state=$root/.run
[ "${1:-}" = test ] && state=$run
export LOCALAPPDATA=$state/local XDG_CONFIG_HOME=$state/config
mkdir -p "$LOCALAPPDATA" "$XDG_CONFIG_HOME"

# A test certificate authority, trusted in place of the last one, and a server certificate it signs;
# a second, self-signed server certificate that this run does not trust.
cd "$run"
openssl req -x509 -newkey rsa:2048 -nodes -keyout ca.key -out ca.crt -days 2 -subj "/CN=EWS stand-in test CA" \
  -addext basicConstraints=critical,CA:TRUE -addext keyUsage=critical,keyCertSign,cRLSign 2>/dev/null
openssl req -newkey rsa:2048 -nodes -keyout server.key -out server.csr -subj "/CN=localhost" 2>/dev/null
printf 'subjectAltName=DNS:localhost,IP:127.0.0.1,DNS:outlook.office365.com\nextendedKeyUsage=serverAuth\n' > server.ext
openssl x509 -req -in server.csr -CA ca.crt -CAkey ca.key -CAcreateserial -out server.crt -days 2 -extfile server.ext 2>/dev/null
openssl req -x509 -newkey rsa:2048 -nodes -keyout untrusted.key -out untrusted.crt -days 2 -subj "/CN=localhost" \
  -addext subjectAltName=DNS:localhost,IP:127.0.0.1 2>/dev/null
for name in server untrusted; do
  openssl pkcs12 -export -in $name.crt -inkey $name.key -out $name.pfx -passout pass:ews \
    -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1
done
rm -rf "$XDG_CONFIG_HOME/.mono/certs" "$XDG_CONFIG_HOME/.mono/new-certs"
cert-sync --quiet --user ca.crt
cd - >/dev/null

free_port() { python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])'; }
start_server() {
  mono "$root/stubs/EwsServer/bin/Debug/net48/EwsServer.exe" "$1" "$run/$2.pfx" ews "${3:-$root/stubs/EwsServer/directory.txt}" &
  pids+=($!)
  until (exec 3<>/dev/tcp/127.0.0.1/"$1") 2>/dev/null; do sleep 0.2; done
}
# The example's server keeps one port, so that a restored server address still reaches it.
if [ "${1:-}" = test ]; then EWS_PORT=$(free_port); else EWS_PORT=${EWS_PORT:-8443}; fi
export EWS_PORT
start_server "$EWS_PORT" server
# The fixed Office 365 address reaches the stand-in through the standard proxy setting.
export http_proxy=http://127.0.0.1:$EWS_PORT no_proxy=localhost,127.0.0.1
echo "EWS stand-in: Exchange server localhost:$EWS_PORT; users in stubs/EwsServer/directory.txt"

xvfb=()
[ -n "${DISPLAY:-}" ] || xvfb=(xvfb-run -a)
if [ "${1:-}" = test ]; then
  # Only the tests need a server whose certificate this run does not trust, and one whose directory
  # holds one mailbox.
  export EWS_UNTRUSTED_PORT=$(free_port)
  start_server "$EWS_UNTRUSTED_PORT" untrusted
  export EWS_ONE_MAILBOX_PORT=$(free_port)
  start_server "$EWS_ONE_MAILBOX_PORT" server "$root/tests/one-mailbox.txt"
  "${xvfb[@]}" dotnet test "$root/Security.sln" --no-build -nologo "${@:2}"
else
  "${xvfb[@]}" mono "$root/example/bin/Debug/net48/example.exe" "$@"
fi
