#!/bin/sh
# Installs what is missing (Debian packages), sets up the printer and PDF reader stand-ins,
# builds everything and runs all tests under Xvfb. Run as root from anywhere.
set -e
cd "$(dirname "$0")"
need=""
for p in mono-devel libgdiplus xvfb xauth cups-daemon cups-client cups-bsd; do
    dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"
done
if [ -n "$need" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq --no-install-recommends $need
fi
sh stubs/setup.sh
xvfb-run -a env MONO_IOMAP=all dotnet test SellaTix.slnx
