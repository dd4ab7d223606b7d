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
xvfb-run -a mono "$runner" tests/bin/Debug/Tests.dll -noshadow -xml tests/results.xml || status=$?
python3 - tests/results.xml <<'PY'
import sys, xml.etree.ElementTree as ET
total = failed = 0
for a in ET.parse(sys.argv[1]).getroot().iter("assembly"):
    total += int(a.get("total", 0)); failed += int(a.get("failed", 0)) + int(a.get("errors", 0))
print(f"{total - failed} passed, {failed} failed")
PY
exit $status
