/* Stands in for the modem-control lines of a real serial port on a pseudo-terminal, so Mono's SerialPort can open a pty.
 * Mono's SerialPort.Open sets DTR/RTS with ioctl(TIOCMGET/TIOCMSET), which a Linux pty refuses (ENOTTY): loaded with
 * LD_PRELOAD, this keeps those lines per file descriptor instead. Every other ioctl, and every real serial port, is untouched. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stdlib.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <termios.h>

#define MAX_FD 4096
static int lines[MAX_FD];

__attribute__((constructor)) static void init(void) { unsetenv("LD_PRELOAD"); /* not for child processes */ }

static int is_pty(int fd)
{
    struct stat st;
    return fstat(fd, &st) == 0 && S_ISCHR(st.st_mode) && major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143;
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int rc = real_ioctl(fd, request, arg);
    if (rc != -1 || (errno != ENOTTY && errno != EINVAL) || fd < 0 || fd >= MAX_FD || !is_pty(fd))
        return rc;
    int *bits = (int *)arg;
    switch (request)
    {
    case TIOCMGET: *bits = lines[fd] | TIOCM_CTS | TIOCM_DSR | TIOCM_CD; return 0;
    case TIOCMSET: lines[fd] = *bits & (TIOCM_DTR | TIOCM_RTS); return 0;
    case TIOCMBIS: lines[fd] |= *bits & (TIOCM_DTR | TIOCM_RTS); return 0;
    case TIOCMBIC: lines[fd] &= ~*bits; return 0;
    }
    return rc;
}
