#!/usr/bin/env bash
# The start command: builds if needed, links the device paths, starts the score server stand-in on
# a free loopback port, and runs the game with standard input as its input script (see README.md).
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
dotnet build "$here/Surge.sln" --nologo -v q -clp:ErrorsOnly >&2
documents="${SURGE_DOCUMENTS:-$here/.documents}"
mkdir -p "$documents"
ln -sfn "$here" /Application
ln -sfn "$documents" /Documents
port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
dotnet "$here/stubs/ScoreServer/bin/Debug/net10.0/ScoreServer.dll" "$port" </dev/null >&2 &
server=$!
trap 'kill $server 2>/dev/null || true' EXIT
for i in $(seq 50); do (echo >/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.1; done
export SURGE_SCORE_URL="http://127.0.0.1:$port/"
dotnet "$here/bin/Debug/net10.0/Surge.dll"
