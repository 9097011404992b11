#!/usr/bin/env bash
# Starts the game: the stub servers on this machine, then the host reading typed lines from
# standard input. PLAYERPREFS_PATH picks the save file (default: ./save/playerprefs.txt).
set -euo pipefail
root="$(cd "$(dirname "$0")/.." && pwd)"
port="${STUB_PORT:-8765}"
python3 -m http.server "$port" --bind 127.0.0.1 --directory "$root/stubs/servers" >/dev/null 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
export WWW_HOST_MAP="${WWW_HOST_MAP:-adconfig.example=http://127.0.0.1:$port/adconfig;content-server.example=http://127.0.0.1:$port/content}"
export PLAYERPREFS_PATH="${PLAYERPREFS_PATH:-$PWD/save/playerprefs.txt}"
sleep 0.5
dotnet run --project "$root/host" -- "$@"
