#!/usr/bin/env bash
# Builds the site and its tests, starts the site (start.sh), loads a fresh database from db/ (the data of
# database `maxblox` is replaced), runs the NUnit tests, then stops what start.sh started.
cd "$(dirname "$0")"
RUN=${MAXBLOX_RUN:-/tmp/maxblox}
set -e
dotnet build tests/MaxBlox.Tests.csproj -nologo -v q
bash start.sh
bash db/load.sh
set +e
mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/nunit.consolerunner/3.16.3/tools/nunit3-console.exe" \
    tests/bin/MaxBlox.Tests.dll --noresult 2>&1 | tee $RUN/nunit.log
rc=${PIPESTATUS[0]}
bash stop.sh
# the summary line: "<n> passed, <m> failed"
sed -n 's/^ *Test Count: [0-9]*, Passed: \([0-9]*\), Failed: \([0-9]*\).*/\1 passed, \2 failed/p' $RUN/nunit.log
exit $rc
