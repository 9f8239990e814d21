#!/usr/bin/env bash
# Builds everything and runs the tests under Mono, inside a virtual X display.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build FeatureSet.slnx -c Release -nologo -v q
runner="$(dotnet nuget locals global-packages -l | sed 's/^[^:]*: *//')/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
set +e
xvfb-run -a mono "$runner" tests/bin/Release/net48/Brimeto.SCS900.FeatureSet.Tests.dll -noshadow -xml tests/bin/results.xml
rc=$?
set -e
if [ -f tests/bin/results.xml ]; then
    passed=$(grep -o ' passed="[0-9]*"' tests/bin/results.xml | head -1 | grep -o '[0-9]*')
    failed=$(grep -o ' failed="[0-9]*"' tests/bin/results.xml | head -1 | grep -o '[0-9]*')
    echo "$passed passed, $failed failed"
fi
exit $rc
