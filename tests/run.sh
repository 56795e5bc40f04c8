#!/usr/bin/env bash
# Builds everything (stand-ins included) and runs every test project under Mono; the last line is "N passed, N failed".
set -u
root=$(cd "$(dirname "$0")/.." && pwd)
cd "$root"
[ -f stubs/win32/Makefile ] && { make -s -C stubs/win32 || exit 1; }
dotnet build Program.sln -v q -nologo || exit 1
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
passed=0; failed=0
for dll in tests/*/bin/Debug/net48/*.Tests.dll; do
  dir=$(dirname "$dll")
  out=$(cd "$dir" && xvfb-run -a mono "$runner" "$(basename "$dll")" -noshadow -parallel none 2>&1)
  echo "$out"
  line=$(echo "$out" | grep -E 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' | tail -1)
  if [ -z "$line" ]; then failed=$((failed + 1)); continue; fi
  read -r t e f s <<<"$(echo "$line" | sed -E 's/.*Total: ([0-9]+), Errors: ([0-9]+), Failed: ([0-9]+), Skipped: ([0-9]+).*/\1 \2 \3 \4/')"
  passed=$((passed + t - f - s)); failed=$((failed + f + e))
done
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
