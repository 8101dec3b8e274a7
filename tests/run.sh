#!/usr/bin/env bash
# Builds and runs every test: makes the data, starts the CDN stand-in, runs xunit.
set -e
cd "$(dirname "$0")/.."
python3 src/make_data.py
python3 -m http.server 8765 --bind 127.0.0.1 --directory stubs/cdn >/dev/null 2>&1 &
cdn=$!
trap 'kill $cdn 2>/dev/null' EXIT
sleep 0.5
dotnet test tests/Game.Tests "$@"
