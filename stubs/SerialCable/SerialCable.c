/* Stand-in for the relay's serial cable, preloaded into the program (LD_PRELOAD): on a
   pseudo-terminal the modem-line ioctls (TIOCMGET, TIOCMSET, TIOCMBIS, TIOCMBIC) answer ENOTTY,
   and Mono's SerialPort fails to open it; here they answer as a line whose modem signals are up.
   Mono's SerialPort also waits for a terminal in poll() and starts its whole timeout again each
   time a signal breaks the wait (the runtime's own, at every garbage collection), so a silent
   relay is never timed out while the program collects often; here such a wait goes on for what is
   left of its timeout. Every other call goes on to the C library unchanged. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <poll.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <time.h>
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

int poll(struct pollfd *fds, nfds_t count, int timeout)
{
	static int (*next)(struct pollfd *, nfds_t, int);
	if (!next)
		next = (int (*)(struct pollfd *, nfds_t, int))dlsym(RTLD_NEXT, "poll");
	struct timespec start, now;
	clock_gettime(CLOCK_MONOTONIC, &start);
	int left = timeout, result;
	while ((result = next(fds, count, left)) == -1 && errno == EINTR && count == 1 && timeout > 0) {
		if (!isatty(fds[0].fd)) {
			errno = EINTR;
			break;
		}
		clock_gettime(CLOCK_MONOTONIC, &now);
		left = timeout - (int)((now.tv_sec - start.tv_sec) * 1000 + (now.tv_nsec - start.tv_nsec) / 1000000);
		if (left < 0)
			left = 0;
	}
	return result;
}
