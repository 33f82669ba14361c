# Stand-in for a GSM modem, for tests and tries on machines without one; not part of the program.
# socat runs it behind a pseudo-terminal (see modem.sh): it reads AT commands on stdin and answers on stdout.
# Usage: python3 modem.py INBOX LOG
#   INBOX: a file of SMS-DELIVER PDUs, one a line, that the modem holds as received messages (may be absent)
#   LOG:   a file to which each PDU it is asked to send is appended, one a line
import os
import sys

inbox, log = sys.argv[1], sys.argv[2]
stored = {}  # index -> [status, pdu]; status 0 received unread, 1 received read
if os.path.exists(inbox):
    with open(inbox) as f:
        for pdu in f.read().split():
            stored[len(stored) + 1] = [0, pdu]
sent = 0


def answer(text):
    os.write(1, text.encode())


def command(line):
    global sent
    if line in ('AT', 'AT+CMGF=0', 'AT+CPMS="ME"'):
        return '\r\nOK\r\n'
    if line.startswith('AT+CMGS='):
        return '\r\n> '
    if line == 'AT+CMGL=4':
        listing = ''
        for index, message in sorted(stored.items()):
            listing += '\r\n+CMGL: %d,%d,,%d\r\n%s' % (index, message[0], len(message[1]) // 2 - 1 - int(message[1][:2], 16), message[1])
            message[0] = 1
        return listing + '\r\n\r\nOK\r\n'
    if line.startswith('AT+CMGD='):
        return '\r\nOK\r\n' if stored.pop(int(line[8:]), None) else '\r\n+CMS ERROR: 321\r\n'
    return '\r\nERROR\r\n'


buffer = ''
pdu_wanted = False
while True:
    data = os.read(0, 1024)
    if not data:
        break
    buffer += data.decode('latin-1')
    while True:
        if pdu_wanted:
            if '\x1a' not in buffer:
                break
            pdu, buffer = buffer.split('\x1a', 1)
            with open(log, 'a') as f:
                f.write(pdu.strip() + '\n')
            sent += 1
            answer('\r\n+CMGS: %d\r\n\r\nOK\r\n' % sent)
            pdu_wanted = False
        elif '\r' in buffer:
            line, buffer = buffer.split('\r', 1)
            line = line.strip()
            if line:
                reply = command(line)
                pdu_wanted = reply == '\r\n> '
                answer(reply)
        else:
            break
