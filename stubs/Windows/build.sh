#!/bin/sh
# Usage: build.sh OUTPUT_FOLDER
# Builds the Linux stand-ins for advapi32.dll, kernel32.dll, ieframe.dll and
# shell32.dll as lib<name>.so.  Mono looks for them in the folder of the
# assembly that declares the DllImports (SellaTix.dll), so pass that folder.
set -e

if [ $# -ne 1 ]
then
    echo "Usage: $0 OUTPUT_FOLDER" >&2
    exit 1
fi

src="$(dirname "$0")/winapi.c"
mkdir -p "$1"

for name in advapi32 kernel32 ieframe shell32
do
    gcc -shared -fPIC -O2 -Wall -o "$1/lib$name.so" "$src"
done
