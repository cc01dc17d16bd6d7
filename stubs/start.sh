#!/usr/bin/env bash
# Starts the program with the stand-ins: builds it and them, lays out a stand-in Windows folder in
# .run/windows (MetaBase.xml is copied there once; delete .run to start afresh), starts the update
# service stand-in on localhost:8731 offering version $LATEST (default 1.0.0.0, the program's own),
# and runs the program under Mono, under Xvfb where there is no display. Exits with its exit code.
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
for project in src stubs/aspnet_regiis stubs/UpdateService; do
	dotnet build -v q -nologo "$root/$project"
done
win=$root/.run/windows
mkdir -p "$win/system32/inetsrv"
[ -f "$win/system32/inetsrv/MetaBase.xml" ] || cp "$root/stubs/MetaBase.xml" "$win/system32/inetsrv/"
for version in v1.1.4322 v2.0.50727; do
	mkdir -p "$win/Microsoft.NET/Framework/$version"
	cp "$root/stubs/aspnet_regiis/bin/Debug/net48/aspnet_regiis.exe" "$win/Microsoft.NET/Framework/$version/"
done
bin=$root/src/bin/Debug/net48
mono "$root/stubs/UpdateService/bin/Debug/net48/UpdateService.exe" http://localhost:8731/AppUpdater/ "${LATEST:-1.0.0.0}" "$bin" &
trap "kill $!" EXIT
display=(); [ -n "${DISPLAY:-}" ] || display=(xvfb-run -a)
MONO_IOMAP=all windir=$win PATH=$root/stubs/bin:$PATH "${display[@]}" mono "$bin/ASPNETVersionSwitcher.exe"
