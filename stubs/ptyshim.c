/* Stand-in glue for tests and tries on Linux, not part of the program: preloaded (LD_PRELOAD) into Mono so that
 * SerialPort can open a pseudo-terminal. A pty has no modem lines, so the kernel answers TIOCMGET and TIOCMSET
 * with ENOTTY; here a pty answers them with emulated lines instead. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

static int modem_lines = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, ...);
	va_list args;
	va_start(args, request);
	int *arg = va_arg(args, int *);
	va_end(args);
	if (!real_ioctl)
		real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
	int result = real_ioctl(fd, request, arg);
	if (result < 0 && errno == ENOTTY && isatty(fd))
	{
		switch (request)
		{
		case TIOCMGET: *arg = modem_lines; return 0;
		case TIOCMSET: modem_lines = *arg; return 0;
		case TIOCMBIS: modem_lines |= *arg; return 0;
		case TIOCMBIC: modem_lines &= ~*arg; return 0;
		}
	}
	return result;
}
