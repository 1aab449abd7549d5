#!/usr/bin/env bash
# Builds everything and runs the tests against PostgreSQL and the Portfolio stand-in.
cd "$(dirname "$0")/.."
. scripts/common.sh
start_database
build
start_portfolio
set +e
dotnet test tests/Bratevik.WebApi.Tests.csproj --no-build -nologo 2>&1 | tee "$RUN_DIR/test.log"
status=${PIPESTATUS[0]}
summary=$(grep -Eo 'Failed: +[0-9]+, Passed: +[0-9]+' "$RUN_DIR/test.log" | tail -1)
[ -n "$summary" ] && echo "$summary" | awk '{ print $4 " passed, " $2+0 " failed" }'
exit "$status"
