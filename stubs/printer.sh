#!/usr/bin/env bash
# A stand-in for the printer: Debian's CUPS with the cups-pdf queue, which writes each print job as
# a PDF file instead of printing it (root's jobs land in ~/PDF). This script installs what is
# missing, starts cupsd when it is not running, and makes the cups-pdf queue, on US Letter paper,
# the default printer.
set -euo pipefail

missing=()
for package in cups cups-client printer-driver-cups-pdf; do
  dpkg -s "$package" >/dev/null 2>&1 || missing+=("$package")
done
if [ ${#missing[@]} -gt 0 ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y "${missing[@]}"
fi

if ! lpstat -r >/dev/null 2>&1 || lpstat -r | grep -q "not running"; then
  cupsd
  for _ in $(seq 1 50); do
    lpstat -r | grep -q "not running" || break
    sleep 0.2
  done
fi

lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -E -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd 2>/dev/null
lpadmin -p PDF -o PageSize=Letter
lpadmin -d PDF
lpstat -d
