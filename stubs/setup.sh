#!/bin/sh
# Stand-in setup for the printing environment, run as root (idempotent):
#  - installs stubs/printer/backend as the CUPS backend "sellatix" (a fake printer that saves
#    each job as /var/spool/sellatix-printer/job-<id>.<ps|pdf|bin>),
#  - starts cupsd directly when it is not running (no systemd here) and waits until it answers,
#  - creates the raw queue SellaTixPrinter on that backend, enabled, accepting and the default,
#  - installs stubs/AcroRd32/acrord32 (stand-in for Adobe Reader) as /usr/local/bin/acrord32 and
#    registers it in Mono's registry as HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\AcroRd32.exe.
# Installs no packages; needs (apt): cups-daemon cups-client cups-bsd libcups2, plus mono-runtime libgdiplus.
set -e
HERE=$(cd "$(dirname "$0")" && pwd)
OUT=/var/spool/sellatix-printer
QUEUE=SellaTixPrinter
ACRO=/usr/local/bin/acrord32
# Mono keeps key names lower-case on disk, one folder per key, values in values.xml.
REGKEY="/etc/mono/registry/LocalMachine/software/microsoft/windows/currentversion/app paths/acrord32.exe"

# Fake printer: backend + output folder (the backend runs as user lp).
install -m 0755 -o root -g root "$HERE/printer/backend" /usr/lib/cups/backend/sellatix
install -d -m 0777 -o lp -g lp "$OUT"

# CUPS scheduler.
if ! lpstat -r 2>/dev/null | grep -qx 'scheduler is running'; then
    /usr/sbin/cupsd
    i=0
    until lpstat -r 2>/dev/null | grep -qx 'scheduler is running'; do
        i=$((i + 1))
        if [ $i -gt 300 ]; then
            echo "setup.sh: cupsd did not answer within 30 s" >&2
            exit 1
        fi
        sleep 0.1
    done
fi

# Raw queue on the fake printer, enabled, accepting, default.
lpadmin -p "$QUEUE" -v sellatix:/ -E    # no -m/PPD: a raw queue (CUPS 2.4 warns about "-m raw")
lpadmin -d "$QUEUE"
cupsenable "$QUEUE"
cupsaccept "$QUEUE"

# PDF reader stand-in and its registry entry.
install -m 0755 -o root -g root "$HERE/AcroRd32/acrord32" "$ACRO"
mkdir -p "$REGKEY"
printf '<values>\n<value name=""\ntype="string">%s</value>\n</values>\n' "$ACRO" > "$REGKEY/values.xml"

echo "setup.sh: cupsd running, queue $QUEUE is default, jobs go to $OUT, AcroRd32 -> $ACRO"
