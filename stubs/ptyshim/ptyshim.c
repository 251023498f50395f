/* Stand-in for the modem lines of a real serial port, for Mono's SerialPort on a pseudo-terminal.
   Mono sets DTR and RTS by ioctl (TIOCMBIS, TIOCMBIC, TIOCMSET) and reads the lines (TIOCMGET);
   a pty has no modem lines and refuses these calls, so SerialPort.Open fails. Loaded with
   LD_PRELOAD, this lets the four calls succeed on a pty (TIOCMGET reports DTR, RTS, CTS, DSR and
   carrier as set) and passes every other ioctl, and every call on other files, to the C library.
   Build: gcc -shared -fPIC -o libptyshim.so ptyshim.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>

static int is_pty(int fd)
{
	struct stat st;
	if (fstat(fd, &st) != 0 || !S_ISCHR(st.st_mode)) return 0;
	/* 136..143: Unix98 pty slaves (/dev/pts/N); 5:2: /dev/ptmx */
	return (major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143) ||
		(major(st.st_rdev) == 5 && minor(st.st_rdev) == 2);
}

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, ...);
	va_list ap;
	void *arg;

	va_start(ap, request);
	arg = va_arg(ap, void *);
	va_end(ap);
	if (!real_ioctl) real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
	if ((request == TIOCMBIS || request == TIOCMBIC || request == TIOCMSET || request == TIOCMGET) && is_pty(fd))
	{
		if (request == TIOCMGET && arg)
			*(int *)arg = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CAR;
		return 0;
	}
	return real_ioctl(fd, request, arg);
}
