#!/bin/bash
# Runs the IPMAN helper service in the foreground under mono-service (as root: it binds syslog's
# port 514 and opens raw ICMP sockets), against the web application's database file.
set -e
cd "$(dirname "$0")/.."
dotnet build --disable-build-servers -nologo -v q IPManHelperService/src/IPManHelperService/IPManHelperService.csproj
[ -f IPMAN/src/db/ipman.db ] || sqlite3 IPMAN/src/db/ipman.db < IPMAN/src/db/ipman.sql
exec mono-service --no-daemon -d:"$PWD" -l:"${TMPDIR:-/tmp}/IPManHelperService.lock" \
	IPManHelperService/src/IPManHelperService/bin/Debug/net48/IPManHelperService.exe
