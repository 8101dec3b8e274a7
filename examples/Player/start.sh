#!/usr/bin/env bash
# Starts the client with its CDN and game-server stand-ins on 127.0.0.1.
# Usage: bash examples/Player/start.sh [frames]
set -e
cd "$(dirname "$0")/../.."
python3 src/make_data.py
python3 -m http.server 8765 --bind 127.0.0.1 --directory stubs/cdn >/dev/null 2>&1 &
cdn=$!
python3 stubs/server/game_server.py 8766 &
server=$!
trap 'kill $cdn $server 2>/dev/null' EXIT
sleep 0.5
dotnet run --project examples/Player -- "$@"
