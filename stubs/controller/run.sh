#!/bin/sh
# Starts the controller stand-in (controller.c) behind a pseudo-terminal, as the program's serial
# port: run.sh START_FILE [PORT]. PORT (else $CONTROLLER_LINK, else /dev/ttyUSB9) becomes a link to
# the pty; under /dev/ttyS*, /dev/ttyUSB* or /dev/ttyACM* Mono's SerialPort.GetPortNames() lists it
# (creating it there needs root). Builds the stand-in and stubs/ptyshim when they are missing; the
# program must run with LD_PRELOAD=<repo>/stubs/ptyshim/libptyshim.so to open the pty. Runs until
# killed (Ctrl+C); the link goes away with it.
set -e
dir=$(cd "$(dirname "$0")" && pwd)
[ $# -ge 1 ] || { echo "usage: $0 START_FILE [PORT]" >&2; exit 2; }
[ -f "$1" ] || { echo "$0: no file $1" >&2; exit 2; }
export CONTROLLER_START="$(cd "$(dirname "$1")" && pwd)/$(basename "$1")"
link=${2:-${CONTROLLER_LINK:-/dev/ttyUSB9}}
cd "$dir"
[ controller -nt controller.c ] || gcc -O2 -o controller controller.c
[ ../ptyshim/libptyshim.so -nt ../ptyshim/ptyshim.c ] || gcc -shared -fPIC -O2 -o ../ptyshim/libptyshim.so ../ptyshim/ptyshim.c -ldl
./controller </dev/null    # checks the start file: exits at once, non-zero on a bad line
exec socat pty,raw,echo=0,link="$link" exec:./controller
