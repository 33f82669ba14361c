#!/bin/bash
# bash run.sh test    installs what is missing, builds everything and runs all tests
# bash run.sh start   installs what is missing, builds, and starts the program with the modem stand-in
set -e
cd "$(dirname "$0")"
dpkg -s mono-devel xvfb xauth socat gcc >/dev/null 2>&1 || { apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q mono-devel xvfb xauth socat gcc; }
dotnet build tests -nologo -v q
bash stubs/modem.sh build
case "$1" in
test)
	packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
	LD_PRELOAD=$PWD/stubs/bin/ptyshim.so xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" tests/bin/Debug/net48/BeldaLor.Tests.dll -noappdomain -parallel none
	;;
start)
	export WMI_REPOSITORY=$PWD/stubs/bin/wmi.xml
	rm -f "$WMI_REPOSITORY"
	bash stubs/modem.sh start "$PWD/stubs/bin/modem"
	trap 'bash stubs/modem.sh stop "$PWD/stubs/bin/modem"' EXIT
	LD_PRELOAD=$PWD/stubs/bin/ptyshim.so mono src/bin/Debug/net48/GSMModemTest.exe
	;;
esac
