#!/usr/bin/env bash
# Starts the stand-in web server on a free loopback port and the player with it; stops the server at the end.
# Arguments go to the server (e.g. --latestVersion 1.0.1). The player reads its commands from standard input.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build example/Example.csproj -v q -nologo >/dev/null
dotnet build stubs/Server/Server.csproj -v q -nologo >/dev/null
port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
log=$(mktemp)
dotnet stubs/Server/bin/Debug/net10.0/Server.dll --urls "http://127.0.0.1:$port" "$@" >"$log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null; wait $server 2>/dev/null; rm -f "$log"' EXIT
until grep -q "listening" "$log"; do
    kill -0 "$server" 2>/dev/null || { cat "$log"; exit 1; }
    sleep 0.2
done
UNITY_WEB_HOST="http://127.0.0.1:$port" dotnet example/bin/Debug/net10.0/Example.dll Assets
