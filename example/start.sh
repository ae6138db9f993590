#!/usr/bin/env bash
# The start command: builds the game, starts the game room server stand-in on this machine and runs the
# game on standard input (commands in README). Data goes to PERSISTENT_DATA_PATH (default ./data).
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build example/Example.csproj -nologo -v q >&2
dotnet build stubs/GameRoomServer/GameRoomServer.csproj -nologo -v q >&2
port=${GAMEROOM_PORT:-5080}
dotnet stubs/GameRoomServer/bin/Debug/net10.0/GameRoomServer.dll "$port" >&2 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
export WWW_HOST_MAP="gameroom.example=127.0.0.1:$port;leaderboard.example=127.0.0.1:$port"
export PERSISTENT_DATA_PATH=${PERSISTENT_DATA_PATH:-$PWD/data}
sleep 1
dotnet example/bin/Debug/net10.0/MahjongHost.dll "$@"
