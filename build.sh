#!/usr/bin/env bash
# Builds every project and runs all tests under Mono; ends with the line "N passed, N failed"
# and exits non-zero when the build or a test fails.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build SharePointDiagnosticManager.sln -nologo -v q -clp:NoSummary
runner=~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
rm -f tests/results.xml
status=0
# One test at a time: libgdiplus (fonts) is not safe for the forms of parallel tests.
runner_status=0
timeout -k 10 900 xvfb-run -a mono "$runner" tests/bin/Debug/Tests.dll -noshadow -parallel none -xml tests/results.xml \
    || runner_status=$?
if [ "$runner_status" -ne 0 ]; then
  # Mono 6.8 now and then aborts while it shuts down, after the runner has saved every result;
  # that run counts by its results. A run that saved none, or saved a failure, fails.
  if [ -s tests/results.xml ] && python3 -c 'import sys, xml.etree.ElementTree as ET
a = list(ET.parse(sys.argv[1]).getroot().iter("assembly"))
sys.exit(0 if a and all(int(x.get("failed", 1)) + int(x.get("errors", 1)) == 0 for x in a) else 1)' tests/results.xml; then
    echo "The test runner's process ended with code $runner_status after saving all results (a Mono fault at shutdown)."
  else
    status=$runner_status
  fi
fi
# The static check of the repository's SQL is a net10 project (DacFx), run by dotnet test.
rm -rf tests/SqlSchema/TestResults
dotnet test tests/SqlSchema/SqlSchema.Tests.csproj --no-build -nologo -v q --logger "trx;LogFileName=sqlschema.trx" \
    --results-directory tests/SqlSchema/TestResults || status=$?
python3 - tests/results.xml tests/SqlSchema/TestResults/sqlschema.trx <<'PY'
import os, sys, xml.etree.ElementTree as ET
total = failed = 0
for a in ET.parse(sys.argv[1]).getroot().iter("assembly"):
    total += int(a.get("total", 0)); failed += int(a.get("failed", 0)) + int(a.get("errors", 0))
if os.path.exists(sys.argv[2]):
    for c in ET.parse(sys.argv[2]).getroot().iter("{http://microsoft.com/schemas/VisualStudio/TeamTest/2010}Counters"):
        total += int(c.get("total", 0)); failed += int(c.get("failed", 0)) + int(c.get("error", 0))
else:
    failed += 1
print(f"{total - failed} passed, {failed} failed")
PY
exit $status
