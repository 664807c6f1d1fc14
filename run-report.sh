#!/usr/bin/env bash
# Runs one report on the example input: starts the SQL Server stand-in and a mail host on this
# machine, runs DravoLia, then stops both. Usage: ./run-report.sh <report> [settings file]
set -euo pipefail
cd "$(dirname "$0")"
report=${1:?usage: ./run-report.sh <report> [settings file]}
settings=${2:-Settings.xml}
/usr/bin/python3 -c 'import aiosmtpd' 2>/dev/null || apt-get install -y -q python3-aiosmtpd
dotnet build src -v q -nologo
dotnet build stubs/SqlServer -v q -nologo
mkdir -p output
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll 14330 input/example.sql &
sql=$!
/usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:25 -c aiosmtpd.handlers.Mailbox mail &
smtp=$!
trap 'kill $sql $smtp 2>/dev/null' EXIT
for port in 14330 25; do
    until (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; do sleep 0.2; done
done
dotnet src/bin/Debug/net10.0/DravoLia.dll -N "$report" -C "$settings"
