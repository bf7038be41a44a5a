#!/bin/sh
# Installs what is missing (Debian packages), sets up the printer and PDF reader stand-ins,
# builds everything and runs all tests under Xvfb. Run as root from anywhere.
set -e
cd "$(dirname "$0")"
missing() {
    for p in "$@"; do
        dpkg -s "$p" >/dev/null 2>&1 || echo "$p"
    done
}
mono=$(missing mono-devel libgdiplus xvfb xauth)
cups=$(missing cups-daemon cups-client cups-bsd)
if [ -n "$mono$cups" ]; then
    apt-get update -qq
    [ -z "$mono" ] || DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $mono
    [ -z "$cups" ] || DEBIAN_FRONTEND=noninteractive apt-get install -y -qq --no-install-recommends $cups
fi
sh stubs/setup.sh
xvfb-run -a env MONO_IOMAP=all dotnet test SellaTix.slnx
