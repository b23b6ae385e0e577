#!/usr/bin/env bash
# Builds the library, its tests, the example and the SQL Server stand-in, starts the test FTP server and the
# stand-in, runs the example, then every test under Mono (MONO_IOMAP=all for the code's backslash paths) inside
# xvfb-run (Windows Forms), and stops both servers.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
cd "$root"

dotnet build tests/MyAccounts_InstallationSupport.Tests -nologo -v q
dotnet build examples/FtpRoundTrip -nologo -v q
dotnet build stubs/SqlServerStandIn -nologo -v q

export FTP_PORT=2121 FTP_ROOT=$(mktemp -d)  # the example's App.config points at 2121
/usr/bin/python3 stubs/ftp_server.py "$FTP_PORT" "$FTP_ROOT" tester secret 2>"$FTP_ROOT.log" &
ftp_pid=$!
export SQL_PORT=${SQL_PORT:-14330}
dotnet stubs/SqlServerStandIn/bin/Debug/net10.0/SqlServerStandIn.dll "$SQL_PORT" "$(mktemp -d)" &
sql_pid=$!
trap 'kill $ftp_pid $sql_pid 2>/dev/null || true' EXIT
for port in $FTP_PORT $SQL_PORT; do
    for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
done
out=tests/MyAccounts_InstallationSupport.Tests/bin/Debug/net48
runner=$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48)/xunit.console.exe

rc=0
example=$(mktemp -d)
mkdir -p "$example/source/sub" && echo one > "$example/source/a.txt" && echo two > "$example/source/sub/b.txt"
MONO_IOMAP=all mono examples/FtpRoundTrip/bin/Debug/net48/FtpRoundTrip.exe "$example/source" "$example/restored" || rc=1
diff -r "$example/source" "$example/restored/Application" || rc=1
PATH="$root/stubs:$PATH" MONO_IOMAP=all xvfb-run -a mono "$runner" "$out/MyAccounts_InstallationSupport.Tests.dll" \
    -noshadow -parallel none -xml "$out/results.xml" || rc=$?
python3 - "$out/results.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find('assembly')
print(f"tests: {int(a.get('passed'))} passed, {int(a.get('failed')) + int(a.get('errors'))} failed, {int(a.get('skipped'))} skipped")
PY
exit $rc
