#!/usr/bin/env bash
# Builds everything and runs the tests under Mono. The site tests request two sites served by
# ./run-example.sh on ports of their own: the example, and a copy of it with a malformed .resx.
set -e
cd "$(dirname "$0")"
dotnet build tests -nologo -v q
work=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; wait; rm -rf "$work"' EXIT
cp -r example "$work/broken"
printf '<?xml version="1.0" encoding="utf-8"?>\n<root>\n  <data name="A"><value>x</value>\n</root>\n' > "$work/broken/App_Code/Broken.resx"
# One at a time, so that their builds don't overlap.
serve() {
	./run-example.sh "$@" > "$work/$1.log" 2>&1 &
	until grep -q Serving "$work/$1.log"; do kill -0 $! || { cat "$work/$1.log"; exit 1; }; sleep 1; done
}
serve 18080
serve 18081 "$work/broken"
export EXAMPLE_URL=http://127.0.0.1:18080/Default.aspx BROKEN_URL=http://127.0.0.1:18081/Default.aspx
mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe \
	tests/bin/Debug/net48/IxraNo.DotNetNukeResXBuildProvider.Tests.dll
