/* Stand-in for a real serial port's modem lines and parity: an LD_PRELOAD library for the
 * simulated sensor line. Mono's SerialPort.Open sets DTR/RTS with modem-line ioctls that a
 * pseudo-terminal refuses (ENOTTY); here those calls report success, and TIOCMGET reports no
 * lines set. A pseudo-terminal also drops the parity bit, which glibc's tcsetattr then reports as
 * EINVAL; here the settings are applied without parity, which means nothing on this line. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int rc;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    rc = real_ioctl(fd, request, arg);
    if (rc == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET && arg)
            *(int *)arg = 0;
        rc = 0;
    }
    return rc;
}

int tcsetattr(int fd, int actions, const struct termios *t)
{
    static int (*real_tcsetattr)(int, int, const struct termios *);
    struct termios plain;
    int rc;

    if (!real_tcsetattr)
        real_tcsetattr = (int (*)(int, int, const struct termios *))dlsym(RTLD_NEXT, "tcsetattr");
    rc = real_tcsetattr(fd, actions, t);
    if (rc == -1 && errno == EINVAL && (t->c_cflag & PARENB)) {
        plain = *t;
        plain.c_cflag &= ~(PARENB | PARODD);
        rc = real_tcsetattr(fd, actions, &plain);
    }
    return rc;
}
