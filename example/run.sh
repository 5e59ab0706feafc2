#!/usr/bin/env bash
# Runs the example the way a user would: starts the printer's stand-in and, in the background, the
# SQL Server stand-in, then runs the example on example/forms.json, writing the PDFs into out/.
set -euo pipefail
cd "$(dirname "$0")/.."
dpkg -s fonts-dejavu-core >/dev/null 2>&1 || (apt-get update && apt-get install -y fonts-dejavu-core)
bash stubs/printer.sh
dotnet build stubs/SqlServerStandIn -v q -nologo
dotnet stubs/SqlServerStandIn/bin/Debug/net10.0/SqlServerStandIn.dll src/FireFormData/Forms2026/_1098_T.sql 14330 &
standin=$!
trap 'kill $standin' EXIT
until (echo > /dev/tcp/127.0.0.1/14330) 2>/dev/null; do sleep 0.2; done
FORMS_DB="Data Source=127.0.0.1,14330;Initial Catalog=FireForms;User ID=example;Password=example;Encrypt=False" \
  dotnet run --project example -- example/forms.json out
