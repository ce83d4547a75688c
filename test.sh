#!/usr/bin/env bash
# Builds every part, then runs the tests under Mono and Xvfb with a scratch registry and home folder.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Program.slnx
scratch=$(mktemp -d)
export DOTNET_CLI_HOME="${DOTNET_CLI_HOME:-$HOME}" NUGET_PACKAGES="${NUGET_PACKAGES:-$HOME/.nuget/packages}"
HOME="$scratch" MONO_REGISTRY_PATH="$scratch/registry" xvfb-run -a dotnet test tests/Program.Tests.csproj --no-build
