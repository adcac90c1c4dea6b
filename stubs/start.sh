#!/usr/bin/env bash
# Stand-in for installing and launching the app on a phone: builds everything, starts the chat server on 127.0.0.1
# when none listens on its port (and stops it when this device quits), then runs the device on this terminal.
# Usage: bash stubs/start.sh [personal-folder]   (default .device/ at the repo root; port $NORRENEX_PORT, default 5057)
# A second device joins the same server with another folder: bash stubs/start.sh .device2
set -e
root="$(cd "$(dirname "$0")/.." && pwd)"
port="${NORRENEX_PORT:-5057}"
home="${1:-$root/.device}"
cd "$root"
dotnet build NorreNex.sln -v q -nologo >&2
mkdir -p "$home"
home="$(cd "$home" && pwd)"

listening() { (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; }
if ! listening; then
    log="${TMPDIR:-/tmp}/norrenex-chatserver-$port.log"
    dotnet stubs/ChatServer/bin/Debug/net10.0/NorreNex.ChatServer.dll --urls "http://127.0.0.1:$port" >"$log" 2>&1 &
    server=$!
    trap 'kill "$server" 2>/dev/null' EXIT
    for _ in $(seq 100); do
        listening && break
        kill -0 "$server" 2>/dev/null || { echo "the chat server did not start, see $log" >&2; exit 1; }
        sleep 0.1
    done
fi

NORRENEX_WEBSOCKET_HOST="ws://127.0.0.1:$port/" HOME="$home" dotnet stubs/Device/bin/Debug/net10.0/NorreNex.Device.dll
