#!/usr/bin/env bash
# Start the MedicaidNy2 agent under Xvfb against the stand-in eMedNY site.
# Usage: bash run-agent.sh FOLDER SITEDATA [PORT]
#   FOLDER, the agent's working folder, gets the shipped startup script (unless it has one already)
#   and a copy of the shipped web script whose addresses point at http://127.0.0.1:PORT/ (default 8181).
#   SITEDATA is the stand-in site's data folder (users.txt, outbox/; uploads land in inbox/); the site
#   runs on PORT while the agent runs. Build first: dotnet build WebEcs.slnx
set -eu
ROOT=$(cd "$(dirname "$0")" && pwd)
SCRIPTS=$ROOT/002_BelneNex/src/BelneNex/EDI/Agents/MedicaidNy2/MedicaidNy2_v2x
FOLDER=$1
SITEDATA=$(cd "$2" && pwd)
PORT=${3:-8181}
mono "$ROOT/stubs/EmedNySite/bin/Debug/net48/EmedNySite.exe" "$PORT" "$SITEDATA" > "$SITEDATA/site.log" 2>&1 &
SITE=$!
trap 'kill $SITE' EXIT
mkdir -p "$FOLDER"
cd "$FOLDER"
[ -f 'c:\norrimex\ecs\WebEcsStartup.ccs' ] || cp "$SCRIPTS/WebEcsStartup.ccs" 'c:\norrimex\ecs\WebEcsStartup.ccs'
sed "s#https://[a-z]*\.emedny\.org/#http://127.0.0.1:$PORT/#" "$SCRIPTS/WebEcsMcdNyScript.ccs" > 'c:\norrimex\ecs\WebEcsMcdNyScript.ccs'
sleep 1
MONO_BROWSER_ENGINE=webkit xvfb-run -a -s "-screen 0 1024x768x24" mono "$ROOT/002_BelneNex/src/bin/Debug/net48/MedicaidNy2.exe"
