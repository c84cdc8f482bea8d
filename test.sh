#!/usr/bin/env bash
# Builds the program and its tests, then runs every test under Mono in a virtual X display.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/SdkDemo08.Tests
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
xvfb-run -a mono "$runner" tests/SdkDemo08.Tests/bin/Debug/net48/SdkDemo08.Tests.dll
