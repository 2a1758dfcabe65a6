#!/usr/bin/env bash
# Starts the game's web service stand-in on this machine, then the game in the console player.
# Usage: ./play.sh [--data FOLDER] [--log] [--platform NAME]   (commands on standard input; `help` lists them)
set -eu
cd "$(dirname "$0")"
for project in stubs/WebService/WebService.csproj src/FaceOff.csproj; do
  dotnet build -nologo "$project" > /tmp/faceoff-build.log 2>&1 || { cat /tmp/faceoff-build.log >&2; exit 1; }
done
data=savedata
for ((i = 1; i <= $#; i++)); do [ "${!i}" = "--data" ] && j=$((i + 1)) && data="${!j}"; done
mkdir -p "$data"
dotnet stubs/WebService/bin/Debug/net10.0/WebService.dll --environment src/Resources/environment.json \
  --data "$data/webservice" > "$data/webservice.log" 2>&1 &
service=$!
trap 'kill $service 2>/dev/null' EXIT
dotnet src/bin/Debug/net10.0/FaceOff.dll --data "$data" "$@"
