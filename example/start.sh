#!/usr/bin/env bash
# Starts the stand-in server and the game's host; the host reads its commands from standard input.
# The game's data goes to UNITY_DATA_PATH, else to a new folder of its own.
set -euo pipefail
cd "$(dirname "$0")/.."
log=$(mktemp)
for project in stubs/server/Server.csproj example/Host.csproj; do
	dotnet build -nologo -v q "$project" >"$log" || { cat "$log" >&2; exit 1; }
done
dotnet stubs/server/bin/Debug/net10.0/Server.dll 0 >"$log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until grep -q "listening on" "$log"; do kill -0 $server; sleep 0.2; done
export HTTP_PROXY=$(grep -o "http://127.0.0.1:[0-9]*" "$log" | head -n 1)
export UNITY_DATA_PATH=${UNITY_DATA_PATH:-$(mktemp -d)}
dotnet example/bin/Debug/net10.0/Host.dll
