#!/bin/sh
# Starts the controller stand-in on a pseudo-terminal (/dev/ttyUSB9, which auto-detect finds) and
# WELNOLIO against it, under Xvfb when no display is set: start.sh [START_FILE]. Builds the pty shim itself,
# as mono must find it at its start (run.sh, in the background, would build it too late).
set -e
root=$(cd "$(dirname "$0")" && pwd)
dotnet build "$root/WELNOLIO.csproj" -v q -nologo
shim="$root/stubs/ptyshim"; [ "$shim/libptyshim.so" -nt "$shim/ptyshim.c" ] || gcc -shared -fPIC -O2 -o "$shim/libptyshim.so" "$shim/ptyshim.c" -ldl
"$root/stubs/controller/run.sh" "${1:-$root/stubs/controller/device.txt}" /dev/ttyUSB9 &
trap 'kill $! 2>/dev/null' EXIT
cd "$root/bin/Debug/net48"
export MONO_IOMAP=all LD_PRELOAD="$root/stubs/ptyshim/libptyshim.so"
export LJ_VOLTAGES="${LJ_VOLTAGES:-$root/stubs/LabJack/voltages.txt}"
if [ -n "$DISPLAY" ]; then mono WELNOLIO.exe; else xvfb-run -a mono WELNOLIO.exe; fi
