#!/usr/bin/env bash
# テストをビルドし、Mono と Xvfb の上で xunit のコンソールランナーから実行する
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/PrologTracer.Tests/PrologTracer.Tests.csproj
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
xvfb-run -a mono "$runner" tests/PrologTracer.Tests/bin/Debug/net48/PrologTracer.Tests.dll -parallel none -noshadow
