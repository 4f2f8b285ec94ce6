#!/usr/bin/env bash
# Builds every project of CMOS-MEA-Control and runs the xunit tests under Mono inside Xvfb.
# Ends with a line "N passed, N failed".
set -o pipefail
cd "$(dirname "$0")"
dotnet build CMOS-MEA-Control.slnx -nologo -v q -clp:ErrorsOnly || exit 1
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
dlls=$(ls tests/*/bin/Debug/*.Tests.dll)
rm -f tests/results.xml
MONO_IOMAP=all xvfb-run -a mono "$runner" $dlls -noshadow -parallel none -xml tests/results.xml
rc=$?
[ -f tests/results.xml ] || { echo "0 passed, 1 failed"; exit 1; }
sum() { grep -o '<assembly [^>]*' tests/results.xml | grep -o " $1=\"[0-9]*\"" | grep -o '[0-9]*' | awk '{s+=$1} END {print s+0}'; }
passed=$(sum passed)
failed=$(( $(sum failed) + $(sum errors) ))
echo "$passed passed, $failed failed"
[ "$rc" -eq 0 ] && [ "$failed" -eq 0 ]
