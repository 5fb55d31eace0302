#!/usr/bin/env bash
# The start: builds, runs the player-data server stand-in, then the game, reading typed lines from standard input.
set -e
cd "$(dirname "$0")"
for project in 002_GARVINORGamesGladiabots/Gladiabots.csproj stubs/GameServer/GameServer.csproj; do
	# A failed build shows its errors.
	out=$(dotnet build -v q -nologo "$project" 2>&1) || { echo "$out"; exit 1; }
done
port="${GLADIABOTS_SERVER_PORT:-8642}"
export GLADIABOTS_SERVER_URL="${GLADIABOTS_SERVER_URL:-http://127.0.0.1:$port}"
export UNITY_PLAYERPREFS_DIR="${UNITY_PLAYERPREFS_DIR:-$HOME/.gladiabots/playerprefs}"
mkdir -p "$UNITY_PLAYERPREFS_DIR"
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll "$port" "$UNITY_PLAYERPREFS_DIR/../server-data.json" >/dev/null &
server=$!
trap 'kill $server 2>/dev/null' EXIT
sleep 1
dotnet 002_GARVINORGamesGladiabots/bin/Debug/net10.0/Gladiabots.dll
