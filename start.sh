#!/usr/bin/env bash
# The start: builds, starts the level server's stand-in on 127.0.0.1, then the app on the stand-in
# phone with its data folder ($1, else ./phone-data); actions come from standard input.
set -euo pipefail
cd "$(dirname "$0")"
port=${WALDBRAND_LEVEL_PORT:-18765}
dotnet build Waldbrand.slnx -v quiet -nologo >&2
dotnet stubs/LevelServer/bin/Debug/net10.0/LevelServer.dll "$port" >&2 &
server=$!
trap 'kill $server' EXIT
sleep 1
WALDBRAND_LEVEL_URL="http://127.0.0.1:$port/scripts/WBAPP.EXE?WBLEV?V={0}?R={1}?D={2}" \
  dotnet example/bin/Debug/net10.0/example.dll "${1:-phone-data}"
