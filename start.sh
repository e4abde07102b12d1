#!/usr/bin/env bash
# Starts one tool as its host would: ./start.sh <Tool> [key=value ...] (no tool: lists them).
# Builds the start program (stubs/Talrotro.Start) and runs it under Mono, in Xvfb when there is no display.
set -eu
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build stubs/Talrotro.Start/Talrotro.Start.csproj --artifacts-path .build -nologo -v q -clp:ErrorsOnly >&2
exe=.build/bin/Talrotro.Start/debug/Talrotro.Start.exe
if [ -n "${DISPLAY:-}" ]; then exec mono "$exe" "$@"; else exec xvfb-run -a mono "$exe" "$@"; fi
