#!/usr/bin/env bash
# Stand-in for the sensor line: builds the LD_PRELOAD library (ptyfix.c) and the sensor simulator
# (SensorSim), starts a pseudo-terminal pair with socat and the simulator on one end (under Xvfb
# when there is no DISPLAY), runs COMMAND with SENSOR_PORT set to the other end, then stops what it
# started. Usage: stubs/sensor-line.sh [--ids 1,2,3] COMMAND...
set -eu
here=$(cd "$(dirname "$0")" && pwd)
if [ -z "${DISPLAY:-}" ]; then
    exec xvfb-run -a -s "-screen 0 1400x900x24" "$0" "$@"
fi
ids="1 2 3"
if [ "${1:-}" = --ids ]; then
    ids=${2//,/ }
    shift 2
fi
dir=$(mktemp -d)
pids=""
# COMMAND's temporary files go into the same folder, so what it leaves running there is stopped too.
trap 'rc=$?; set +e; { kill $pids; pkill -f "$dir"; wait; } 2>/dev/null; rm -rf "$dir"; exit $rc' EXIT
gcc -shared -fPIC -O2 -o "$dir/ptyfix.so" "$here/ptyfix.c" -ldl
dotnet build "$here/SensorSim" -v q -nologo >/dev/null
export LD_PRELOAD="$dir/ptyfix.so"
export SENSOR_SIM="$here/SensorSim/bin/Debug/net48/SensorSim.exe"
socat pty,raw,echo=0,link="$dir/ttyAPP" pty,raw,echo=0,link="$dir/ttySIM" &
pids="$pids $!"
while [ ! -e "$dir/ttySIM" ] || [ ! -e "$dir/ttyAPP" ]; do sleep 0.1; done
mono "$SENSOR_SIM" "$dir/ttySIM" $ids &
pids="$pids $!"
export SENSOR_PORT="$dir/ttyAPP" TMPDIR="$dir"
echo "Sensors $ids: type $SENSOR_PORT into the connection dialog."
"$@"
