#!/usr/bin/env bash
# Start the MedicaidNy2 agent under Xvfb in a working folder that holds its scripts.
# Usage: bash run-agent.sh FOLDER [PORT]
#   FOLDER gets the shipped startup script (unless it has one already) and a copy of the
#   shipped web script whose addresses point at http://127.0.0.1:PORT/ (default 8181).
# The agent reads and writes its c:\norrimex\ecs\... files there; build first (dotnet build WebEcs.slnx).
set -eu
ROOT=$(cd "$(dirname "$0")" && pwd)
SCRIPTS=$ROOT/002_BelneNex/src/BelneNex/EDI/Agents/MedicaidNy2/MedicaidNy2_v2x
FOLDER=$1
PORT=${2:-8181}
mkdir -p "$FOLDER"
cd "$FOLDER"
[ -f 'c:\norrimex\ecs\WebEcsStartup.ccs' ] || cp "$SCRIPTS/WebEcsStartup.ccs" 'c:\norrimex\ecs\WebEcsStartup.ccs'
sed "s#https://[a-z]*\.emedny\.org/#http://127.0.0.1:$PORT/#" "$SCRIPTS/WebEcsMcdNyScript.ccs" > 'c:\norrimex\ecs\WebEcsMcdNyScript.ccs'
MONO_BROWSER_ENGINE=webkit xvfb-run -a -s "-screen 0 1024x768x24" mono "$ROOT/002_BelneNex/src/bin/Debug/net48/MedicaidNy2.exe"
