#!/usr/bin/env bash
# Builds the site, the CMS stand-in and the tests, starts the site on a free port (scripts/start.sh),
# runs the tests against it under Mono with the xunit console runner, then stops the site.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
log="$root/.test-site.log"

dotnet build "$root/tests/EPiServer.Municipality.Tests.csproj" -nologo -v q
port=$(for p in $(shuf -i 20000-60000 -n 50); do (echo >/dev/tcp/127.0.0.1/$p) 2>/dev/null || { echo $p; break; }; done)

PORT=$port "$root/scripts/start.sh" > "$log" 2>&1 &
site=$!
trap 'kill $site 2>/dev/null; wait $site 2>/dev/null || true' EXIT

# The first request compiles the views; wait until the home page answers.
for i in $(seq 1 180); do
  if curl -sf -o /dev/null "http://127.0.0.1:$port/Default.aspx"; then break; fi
  kill -0 $site 2>/dev/null || { cat "$log"; exit 1; }
  sleep 1
done

runner=$(ls -d "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
set +e
SITE_URL="http://127.0.0.1:$port/" SITE_ROOT="$root/src" \
  mono "$runner" "$root/tests/bin/Debug/net48/EPiServer.Municipality.Tests.dll" -noshadow -parallel none | tee "$root/.test-results.log"
status=${PIPESTATUS[0]}
set -e
counts=($(grep -oE 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' "$root/.test-results.log" | tail -n 1 | grep -oE '[0-9]+' || true))
if [ ${#counts[@]} -eq 4 ]; then
  echo "$((counts[0] - counts[1] - counts[2] - counts[3])) passed, $((counts[1] + counts[2])) failed, ${counts[3]} skipped"
fi
exit $status
