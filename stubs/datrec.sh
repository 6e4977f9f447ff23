#!/usr/bin/env bash
# Part of the fiscal printer stand-in (see fiscal_printer.py): runs the built DatRec.exe with its
# arguments under Mono in the current folder, with serial_pty.so preloaded (built with gcc when
# missing), and under xvfb-run when there is no X display.
set -e
aici=$(cd "$(dirname "$0")" && pwd)
[ -f "$aici/serial_pty.so" ] || gcc -shared -fPIC -o "$aici/serial_pty.so" "$aici/serial_pty.c"
exe=$(ls -t "$aici"/../src/bin/*/net48/DatRec.exe | head -n 1)
x=""
[ -n "$DISPLAY" ] || x="xvfb-run -a"
exec $x env LD_PRELOAD="$aici/serial_pty.so" mono "$exe" "$@"
