#!/usr/bin/env bash
# Builds every part and runs all tests: the net48 ones under Mono (WinForms ones need a display: Xvfb),
# the modern .NET ones (Talrotro.Terminal.SSOGraphQLService) with dotnet test. The last line is "N passed, N failed".
set -u
cd "$(dirname "$0")"
export MONO_IOMAP=all
if ! dotnet build Talrotro.slnx --artifacts-path .build -nologo -v q -clp:ErrorsOnly; then
  echo "build failed"; echo "0 passed, 1 failed"; exit 1
fi
passed=0; failed=0
count() { # adds the passed and failed counts of xunit result files
  for f in "$@"; do
    p=$(grep -o 'passed="[0-9]*"' "$f" | head -1 | tr -dc 0-9); q=$(grep -o 'failed="[0-9]*"' "$f" | head -1 | tr -dc 0-9)
    e=$(grep -o 'errors="[0-9]*"' "$f" | head -1 | tr -dc 0-9)
    passed=$((passed + ${p:-0})); failed=$((failed + ${q:-0} + ${e:-0}))
  done
}
rm -rf .build/results; mkdir -p .build/results
console=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
for dll in .build/bin/*.Tests/debug/*.Tests.dll; do
  name=$(basename "$dll" .dll)
  if [ -f "${dll%.dll}.runtimeconfig.json" ]; then
    dotnet test "tests/$name/$name.csproj" --no-build --artifacts-path .build --logger "trx;LogFileName=$PWD/.build/results/$name.xml" -v q \
      || [ -f ".build/results/$name.xml" ] || failed=$((failed + 1))
  else
    xvfb-run -a mono "$console" "$dll" -noshadow -nologo -xml ".build/results/$name.xml" \
      || [ -f ".build/results/$name.xml" ] || failed=$((failed + 1))
  fi
done
count .build/results/*.xml
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
