#!/bin/bash
# Builds everything and runs all tests under mono on a virtual display; ends with "N passed, N failed".
set -o pipefail
cd "$(dirname "$0")"
dotnet build RackServer.sln -nologo -v q || exit 1
export MONO_IOMAP=all
timeout 1800 xvfb-run -a mono "$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/RackServer.Tests/bin/Debug/net48/RackServer.Tests.dll -noshadow "$@" | tee /tmp/rackserver-tests.log
status=$?
awk -F'[:,] *' '/Total:/ { for (i = 1; i < NF; i++) { if ($i ~ /Total$/) t = $(i+1); if ($i ~ /Failed$/) f = $(i+1); if ($i ~ /Errors$/) e = $(i+1); if ($i ~ /Skipped$/) s = $(i+1) } }
     END { if (t == "") exit 1; printf "%d passed, %d failed, %d skipped\n", t - f - s, f + e, s }' /tmp/rackserver-tests.log || status=1
exit $status
