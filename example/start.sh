#!/usr/bin/env bash
# The start: builds the game, starts the game-server stand-in on 127.0.0.1 (port
# SHANGHAI_SERVER_PORT, default 8080), runs the example on this terminal's input and stops the
# server when the example ends.
set -e
cd "$(dirname "$0")/.."
for project in stubs/GameServer/GameServer.csproj example/Example.csproj; do
	out=$(dotnet build -nologo -v q "$project" 2>&1) || { echo "$out"; exit 1; }
done
export SHANGHAI_SERVER_PORT="${SHANGHAI_SERVER_PORT:-8080}"
unset SHANGHAI_SERVER_URL
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll &
server=$!
stop_server() { kill $server 2>/dev/null; wait $server 2>/dev/null || true; }
trap stop_server EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$SHANGHAI_SERVER_PORT") 2>/dev/null; do
	kill -0 $server 2>/dev/null || exit 1
	sleep 0.2
done
status=0
dotnet example/bin/Debug/net10.0/Example.dll || status=$?
exit $status
