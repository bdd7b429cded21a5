#!/bin/bash
# Builds both programs and runs the tests. The tests run in a network namespace of their own that
# has only the loopback interface, so every address they reach, and the host name, is 127.0.0.1.
set -e
cd "$(dirname "$0")/.."
dotnet build --disable-build-servers -nologo -v q tests/IPMAN.Tests/IPMAN.Tests.csproj
unshare -n bash -c 'ip link set lo up && dotnet test --no-build -nologo tests/IPMAN.Tests/IPMAN.Tests.csproj "$@"' -- "$@"
