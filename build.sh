#!/usr/bin/env bash
# build.sh test  - installs what is missing, builds everything, runs every test and ends with
#                  the line "N passed, N failed".
# build.sh start - builds and starts the host stand-in with every plug-in that builds; it reads
#                  commands from standard input.
set -eo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
# the stand-in of cmd.exe, which the test tool (018) and 013 start
export PATH="$PWD/stubs/cmd:$PATH"

install() {
	if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null; then
		apt-get update -qq
		DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete xvfb >/dev/null
	fi
}

build() {
	dotnet build Pelvira.slnx -nologo -v:q -clp:ErrorsOnly
}

# The plug-ins that the host stand-in loads: every plug-in assembly that builds.
PLUGINS=(NetGeomExt.dll TestTool.dll McBimChecking.dll SymbolsTests.dll SPDSTests.dll renlelia.dll CalvoNia.dll PelviraArchitecture.dll McKM.dll DalmeDex.dll)

case "$1" in
test)
	install
	build
	runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
	rm -rf TestResults && mkdir -p TestResults
	# the tests run in a new empty HOME (Mono's registry and ~/.mono/mwf_config are under it) and
	# temporary folder, so that no result depends on what an earlier or a parallel run stored, and
	# on one X server that answers before the first test starts (Xvfb writes its display number
	# once it takes connections; it does not reset when a test program leaves, as a reset refuses
	# the next one)
	home=$(mktemp -d)
	Xvfb -displayfd 3 -noreset -screen 0 1280x1024x24 -nolisten tcp 3>"$home/display" 2>/dev/null &
	xvfb=$!
	trap 'kill $xvfb; rm -rf "$home"' EXIT
	until [ -s "$home/display" ]; do kill -0 $xvfb || exit 1; sleep 0.1; done
	export DISPLAY=:$(cat "$home/display") HOME="$home" TMPDIR="$home"
	for project in tests/*/*.csproj; do
		name=$(basename "$project" .csproj)
		# one test at a time, as the host runs its commands on one thread; a run that hangs gets
		# its threads dumped (SIGQUIT) after 10 minutes, then is stopped. The runner's status is
		# not the tests': Mono may abort its timer thread after the results are written
		timeout -s QUIT -k 10 600 mono "$runner" "bin/$name.dll" -noappdomain -parallel none -xml "TestResults/$name.xml" || true
	done
	# the status follows the results: a failed test or error, or a program that left no results
	# (it stopped or was stopped before its end), fails the run and is counted as failed
	python3 - tests/*/*.csproj <<'PY'
import os, sys, xml.etree.ElementTree as ET
passed = failed = 0
for project in sys.argv[1:]:
    name = os.path.splitext(os.path.basename(project))[0]
    try:
        assemblies = list(ET.parse(f"TestResults/{name}.xml").getroot().iter("assembly"))
    except (OSError, ET.ParseError):
        assemblies = []
    if not assemblies:
        print(f"{name}: no results")
        failed += 1
    for a in assemblies:
        passed += int(a.get("passed", 0)); failed += int(a.get("failed", 0)) + int(a.get("errors", 0))
print(f"{passed} passed, {failed} failed")
sys.exit(1 if failed else 0)
PY
	;;
start)
	install
	# the build's messages go to standard error: standard output is the host's
	build >&2
	exec mono bin/CadHost.exe "${PLUGINS[@]/#/bin/}"
	;;
*)
	echo "usage: $0 test|start" >&2
	exit 2
	;;
esac
