#!/bin/bash
# Builds and starts the example host (Visio's part) with the add-in; commands are read from standard input.
# The dialogs appear on $DISPLAY, or on a virtual display when there is none.
cd "$(dirname "$0")"
dotnet build examples/VisioHost/VisioHost.csproj -nologo -v q 1>&2 || exit 1
cd examples/VisioHost/bin/Debug/net48
export MONO_IOMAP=all
if [ -n "$DISPLAY" ]; then exec mono VisioHost.exe "$@"; else exec xvfb-run -a mono VisioHost.exe "$@"; fi
