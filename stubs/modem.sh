#!/bin/bash
# Starts and stops the GSM modem stand-in (modem.py) on a pseudo-terminal made by socat; not part of the program.
#   modem.sh start PORT [INBOX] [LOG]   the modem answers on PORT (a link to the pty); INBOX holds its received
#                                       messages, LOG (default PORT.log) gets each PDU it sends
#                                       when WMI_REPOSITORY names a file, the modem is registered there
#                                       (see Management.cs), the file made when missing
#   modem.sh stop PORT
#   modem.sh build                      only builds bin/ptyshim.so, which Mono needs preloaded to open a pty
#                                       (see ptyshim.c); each call builds it when it is missing
set -e
here=$(cd "$(dirname "$0")" && pwd)
port=$2
mkdir -p "$here/bin"
[ "$here/bin/ptyshim.so" -nt "$here/ptyshim.c" ] || gcc -shared -fPIC -O2 -o "$here/bin/ptyshim.so" "$here/ptyshim.c" -ldl
case "$1" in
start)
	rm -f "$port"
	socat "PTY,link=$port,raw,echo=0" "EXEC:python3 -u $here/modem.py ${3:-$port.inbox} ${4:-$port.log}" &
	echo $! > "$port.pid"
	for i in $(seq 50); do [ -e "$port" ] && break; sleep 0.1; done
	if [ -n "$WMI_REPOSITORY" ]; then
		[ -f "$WMI_REPOSITORY" ] || echo "<Instances></Instances>" > "$WMI_REPOSITORY"
		sed -i "s|</Instances>|<CIM_PotsModem Name=\"GSM Modem (stand-in)\" Model=\"GSM Modem\" AttachedTo=\"$port\" MaxBaudRateToSerialPort=\"115200\" Status=\"OK\" />\n</Instances>|" "$WMI_REPOSITORY"
	fi
	;;
stop)
	[ -f "$port.pid" ] && kill "$(cat "$port.pid")" 2>/dev/null || true
	rm -f "$port.pid"
	;;
esac
