#!/usr/bin/env bash
# Builds every part, starts the server stand-ins on 127.0.0.1, then runs the tests under Mono and Xvfb
# with a scratch registry and home folder.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Program.slnx
scratch=$(mktemp -d)
pids=()
trap 'kill "${pids[@]}" 2>/dev/null' EXIT
# The transformation service (Player Export) and the mail program's outbox.
mono stubs/TransformationService/bin/Debug/TransformationService.exe 18732 002_Elnerex/clientRestrictions.config Alg1 &
pids+=($!)
export TRANSFORMATION_SERVICE_URL=http://127.0.0.1:18732/ MAPI_OUTBOX="$scratch/outbox"
mkdir -p "$MAPI_OUTBOX"
# The usage-log server stand-in, for the sender's tests.
export USAGELOG_SERVER_URL=http://127.0.0.1:18731/ USAGELOG_SERVER_FOLDER="$scratch/usagelog-server"
mono stubs/UsageLogServer/bin/Debug/UsageLogServer.exe "$USAGELOG_SERVER_URL" "$USAGELOG_SERVER_FOLDER" >"$scratch/usagelog-server.log" 2>&1 &
pids+=($!)
# A real WebDAV server (rclone), anonymous and with a user name and password, for the File Explorer's tests.
webdav="$scratch/webdav"
mkdir -p "$webdav"
rclone serve webdav "$webdav" --addr 127.0.0.1:18733 --dir-cache-time 0s 2>"$scratch/webdav.log" &
pids+=($!)
rclone serve webdav "$webdav" --addr 127.0.0.1:18734 --dir-cache-time 0s --user explorer --pass secret 2>"$scratch/webdav-login.log" &
pids+=($!)
export WEBDAV_FOLDER="$webdav" WEBDAV_URL=http://127.0.0.1:18733/ WEBDAV_LOGIN_URL=http://127.0.0.1:18734/ WEBDAV_USER=explorer WEBDAV_PASSWORD=secret
for port in 18731 18732 18733 18734; do
  for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
done
export DOTNET_CLI_HOME="${DOTNET_CLI_HOME:-$HOME}" NUGET_PACKAGES="${NUGET_PACKAGES:-$HOME/.nuget/packages}"
HOME="$scratch" MONO_REGISTRY_PATH="$scratch/registry" xvfb-run -a dotnet test tests/Program.Tests.csproj --no-build
