/*
 * Stand-in for a serial device's modem lines, for the tests only (LD_PRELOAD).
 *
 * The tests connect COMPortHandle to a "device" through a socat pty pair. Mono's SerialPort
 * sets DTR and RTS at every open, and a pty refuses the modem-line ioctls with "Inappropriate
 * ioctl for device". This library lets TIOCMGET, TIOCMSET, TIOCMBIS and TIOCMBIC succeed on a
 * pty by keeping each descriptor's lines itself; every other call goes to the real ioctl.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

#define MAX_FD 4096

static int lines[MAX_FD];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int result;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    result = real_ioctl(fd, request, arg);
    if (result == 0 || (errno != ENOTTY && errno != EINVAL) || fd < 0 || fd >= MAX_FD)
        return result;

    switch (request)
    {
    case TIOCMGET:
        *(int *)arg = lines[fd];
        return 0;
    case TIOCMSET:
        lines[fd] = *(int *)arg;
        return 0;
    case TIOCMBIS:
        lines[fd] |= *(int *)arg;
        return 0;
    case TIOCMBIC:
        lines[fd] &= ~*(int *)arg;
        return 0;
    default:
        return result;
    }
}
