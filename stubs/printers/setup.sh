#!/bin/sh
# Sets up what the library prints on, as root on a fresh Debian machine: Mono, libgdiplus and
# CUPS where missing, a fresh cupsd (one still stopping would refuse the printers), and the
# stand-in printers Labels and Reports, whose jobs land in /var/spool/standin/<printer>/<job id>.prn.
set -e
if ! command -v mono >/dev/null || ! command -v cupsd >/dev/null || ! command -v lp >/dev/null || [ ! -e /usr/lib/libgdiplus.so ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel libgdiplus cups cups-client
fi
install -m 0700 "$(dirname "$0")/standin" /usr/lib/cups/backend/standin
pkill -x cupsd && while pgrep -x cupsd >/dev/null; do sleep 1; done
cupsd
for i in $(seq 60); do lpstat -r | grep -q "scheduler is running" && break; sleep 1; done
install -d -m 0755 /var/spool/standin
for printer in Labels Reports; do
    lpadmin -p $printer -E -v standin:/var/spool/standin/$printer
done
