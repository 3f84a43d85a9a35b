#!/usr/bin/env bash
# Builds the program and its tests, starts MariaDB (stubs/mariadb.sh) and runs the tests under Mono,
# on a virtual display, with the clock on a weekday business hour: Thursday 5 March 2026, 10:00.
set -euo pipefail
cd "$(dirname "$0")/.."
bash stubs/mariadb.sh
dotnet build -c Release -nologo -v q tests/Traductor.Tests/Traductor.Tests.csproj
paquetes=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
cd tests/Traductor.Tests/bin/Release/net48
rm -f app*.xml err*.xml resultados.xml
estado=0
xvfb-run -a faketime -f '@2026-03-05 10:00:00' mono "$paquetes/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    Traductor.Tests.dll -noshadow -parallel none -xml resultados.xml || estado=$?
cuenta() { grep -o "$1=\"[0-9]*\"" resultados.xml | head -1 | tr -dc '0-9'; }
[ -f resultados.xml ] && echo "$(cuenta passed) passed, $(cuenta failed) failed"
exit $estado
