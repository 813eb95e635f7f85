#!/usr/bin/env bash
# Installs what is missing (Mono, Xvfb), builds every part and runs the tests under Xvfb.
set -euo pipefail
cd "$(dirname "$0")"

missing=()
command -v mono >/dev/null 2>&1 || missing+=(mono-complete)
command -v xvfb-run >/dev/null 2>&1 || missing+=(xvfb)
command -v xauth >/dev/null 2>&1 || missing+=(xauth)
ldconfig -p 2>/dev/null | grep -q libsqlite3.so.0 || missing+=(libsqlite3-0)
if [ ${#missing[@]} -gt 0 ]; then
    sudo=""; [ "$(id -u)" -eq 0 ] || sudo="sudo"
    $sudo apt-get update
    DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y "${missing[@]}"
fi

dotnet build DBSignOff.sln -nologo -v q
export MONO_IOMAP=all
xvfb-run -a mono tests/bin/Debug/xunit.console.exe tests/bin/Debug/Tests.dll -parallel none -noshadow -xml tests/bin/results.xml "$@"
