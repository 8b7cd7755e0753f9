#!/usr/bin/env bash
# Builds the solution and runs all tests under Mono; ends with the line "N passed, N failed".
set -u
cd "$(dirname "$0")/.."
dotnet build VirtualLab.sln -nologo -v q || exit 1
runner="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
xml=$(mktemp)
export MONO_IOMAP=all
run=(mono "$runner" tests/bin/Debug/net48/VirtualLab.Tests.dll -noshadow -parallel none -xml "$xml")
if [ -z "${DISPLAY:-}" ]; then run=(xvfb-run -a "${run[@]}"); fi
"${run[@]}"
python3 - "$xml" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find("assembly")
passed, failed = int(a.get("passed")), int(a.get("failed")) + int(a.get("errors", "0"))
print(f"{passed} passed, {failed} failed")
sys.exit(1 if failed or passed == 0 else 0)
PY
