#!/usr/bin/env bash
# Builds the program, its native stand-ins, the example and the tests, then runs every test under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/ITS.Tests.csproj -c Release -nologo -v q
dotnet build examples/PanelTest/PanelTestExample.csproj -c Release -nologo -v q
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
export MONO_IOMAP=all
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/bin/Release/net48/ITS.Tests.dll -noshadow "$@"
