#!/usr/bin/env bash
# Builds the program, the stand-in controller and the tests, then runs the tests under Mono and Xvfb.
set -uo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all

dotnet build tests/MelsaVio.Tests.csproj -nologo -v:q || exit 1
if [ -f stubs/Controller/Controller.csproj ]; then
  dotnet build stubs/Controller/Controller.csproj -nologo -v:q || exit 1
fi

runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
out=$(mktemp)
xvfb-run -a mono "$runner" tests/bin/Debug/net48/MelsaVio.Tests.dll -noappdomain -parallel none 2>&1 | tee "$out"
rc=${PIPESTATUS[0]}

# The runner's summary: "Total: N, Errors: E, Failed: F, Skipped: S, ..."
total=$(grep -oP 'Total: \K[0-9]+' "$out" | tail -1)
failed=$(grep -oP 'Failed: \K[0-9]+' "$out" | tail -1)
errors=$(grep -oP 'Errors: \K[0-9]+' "$out" | tail -1)
skipped=$(grep -oP 'Skipped: \K[0-9]+' "$out" | tail -1)
rm -f "$out"
if [ -z "$total" ]; then echo "0 passed, 1 failed"; exit 1; fi
failed=$((failed + errors))
echo "$((total - failed - skipped)) passed, $failed failed"
[ "$rc" -eq 0 ] && [ "$failed" -eq 0 ]
