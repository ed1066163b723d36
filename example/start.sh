#!/usr/bin/env bash
# Starts the stand-in server and the game's host; the host reads its commands from standard input.
# The server's lines are shown, each starting "server: ". The game's data goes to UNITY_DATA_PATH,
# else to a new folder of its own, removed at the end.
set -euo pipefail
cd "$(dirname "$0")/.."
for project in stubs/server/Server.csproj example/Host.csproj; do
	built=$(dotnet build -nologo -v q "$project") || { echo "$built" >&2; exit 1; }
done
exec 3< <(exec dotnet stubs/server/bin/Debug/net10.0/Server.dll 0 2>&1)
server=$!
data=
trap 'kill $server 2>/dev/null; [ -z "$data" ] || rm -rf "$data"' EXIT
line=
until [[ $line == *"listening on"* ]]; do read -r line <&3; done
sed -u 's/^/server: /' <&3 &
export HTTP_PROXY=$(grep -o "http://127.0.0.1:[0-9]*" <<<"$line" | head -n 1)
if [ -z "${UNITY_DATA_PATH:-}" ]; then
	data=$(mktemp -d)
	export UNITY_DATA_PATH=$data
fi
dotnet example/bin/Debug/net10.0/Host.dll
