#!/usr/bin/env bash
# Builds every part, then runs the tests under Mono and Xvfb with a scratch registry and home folder.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Program.slnx
scratch=$(mktemp -d)
mono stubs/TransformationService/bin/Debug/TransformationService.exe 18732 002_Elnerex/clientRestrictions.config Alg1 &
service=$!
webdav="$scratch/webdav"
mkdir -p "$webdav"
rclone serve webdav "$webdav" --addr 127.0.0.1:18733 --dir-cache-time 0s 2>"$scratch/webdav.log" &
anonymous=$!
rclone serve webdav "$webdav" --addr 127.0.0.1:18734 --dir-cache-time 0s --user explorer --pass secret 2>"$scratch/webdav-login.log" &
login=$!
trap 'kill $service $anonymous $login' EXIT
export WEBDAV_FOLDER="$webdav" WEBDAV_URL=http://127.0.0.1:18733/ WEBDAV_LOGIN_URL=http://127.0.0.1:18734/ WEBDAV_USER=explorer WEBDAV_PASSWORD=secret
export TRANSFORMATION_SERVICE_URL=http://127.0.0.1:18732/ MAPI_OUTBOX="$scratch/outbox"
mkdir -p "$MAPI_OUTBOX"
export DOTNET_CLI_HOME="${DOTNET_CLI_HOME:-$HOME}" NUGET_PACKAGES="${NUGET_PACKAGES:-$HOME/.nuget/packages}"
HOME="$scratch" MONO_REGISTRY_PATH="$scratch/registry" xvfb-run -a dotnet test tests/Program.Tests.csproj --no-build
