/* Stand-in for the relay's serial cable, preloaded into the program (LD_PRELOAD): on a
   pseudo-terminal the modem-line ioctls (TIOCMGET, TIOCMSET, TIOCMBIS, TIOCMBIC) answer ENOTTY,
   and Mono's SerialPort fails to open it; here they answer as a line whose modem signals are up.
   Every other call goes on to the C library unchanged. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

int ioctl(int fd, unsigned long request, ...)
{
	static int (*next)(int, unsigned long, void *);
	va_list args;
	va_start(args, request);
	void *arg = va_arg(args, void *);
	va_end(args);
	if (!next)
		next = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
	int result = next(fd, request, arg);
	if (result == -1 && errno == ENOTTY && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)
		&& isatty(fd)) {
		if (request == TIOCMGET)
			*(int *)arg = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
		result = 0;
	}
	return result;
}
