#!/bin/sh
# Builds every project of the solution, then runs the tests under Mono with xunit's console runner.
set -e
cd "$(dirname "$0")"
dotnet build BELLETO.slnx -nologo -v q -clp:NoSummary
runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
# The COM port's modem lines for the keyboard's pseudo-terminal (stubs/PVGSDK/ptymodem.c).
preload="$(pwd)/stubs/PVGSDK/bin/native/libptymodem.so"
cd tests/bin/Debug
LD_PRELOAD="$preload" MONO_IOMAP=all mono "$runner" BELLETO.Tests.dll -noshadow -parallel none "$@"
