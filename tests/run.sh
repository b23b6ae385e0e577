#!/usr/bin/env bash
# Builds the library and its tests, then runs every test under Mono (MONO_IOMAP=all for the code's
# backslash paths) inside xvfb-run (Windows Forms).
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
cd "$root"

dotnet build tests/MyAccounts_InstallationSupport.Tests -nologo -v q
out=tests/MyAccounts_InstallationSupport.Tests/bin/Debug/net48
runner=$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48)/xunit.console.exe

rc=0
MONO_IOMAP=all xvfb-run -a mono "$runner" "$out/MyAccounts_InstallationSupport.Tests.dll" \
    -noshadow -parallel none -xml "$out/results.xml" || rc=$?
python3 - "$out/results.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find('assembly')
print(f"tests: {int(a.get('passed'))} passed, {int(a.get('failed')) + int(a.get('errors'))} failed, {int(a.get('skipped'))} skipped")
PY
exit $rc
