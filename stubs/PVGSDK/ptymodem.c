/*
 * Stand-in for a COM port's modem-control lines, for the serial PTZ keyboard (010 SerialHelper).
 * The tests use a pseudo-terminal pair from socat as the COM port; a pty has no DTR/RTS lines, so
 * the modem-line ioctls Mono's SerialPort makes when it opens a port fail there ("Inappropriate
 * ioctl for device") and the port never opens. Preloaded into the test run (LD_PRELOAD), this
 * library lets those ioctls succeed on a terminal without such lines (reading them as all off) and
 * passes every other ioctl through unchanged.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real) real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int ret = real(fd, request, arg);
    if (ret < 0 && errno == ENOTTY && (request == TIOCMBIS || request == TIOCMBIC || request == TIOCMSET || request == TIOCMGET)) {
        if (request == TIOCMGET) *(int *)arg = 0;
        return 0;
    }
    return ret;
}
