#!/usr/bin/env bash
# Starts the translator on this machine, once built (see README): MariaDB standing in for the Oracle
# database, then Traductor.exe under Mono. Mono names a process after its executable, so it runs
# through a copy of Mono named Traductor, which the single-instance check of Program.Main counts.
set -e
cd "$(dirname "$0")"
bash stubs/mariadb.sh
cd src/Traductor/bin/Release/net48
[ -x Traductor ] || cp "$(readlink -f "$(command -v mono)")" Traductor
exec ./Traductor Traductor.exe
