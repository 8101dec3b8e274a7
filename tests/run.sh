#!/usr/bin/env bash
# Builds and runs every test: makes the data, then runs xunit (tests start their own CDN and
# game-server stand-ins on free ports of 127.0.0.1).
set -e
cd "$(dirname "$0")/.."
python3 src/make_data.py
dotnet test tests/Game.Tests "$@"
