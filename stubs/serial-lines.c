/* Stand-in for a serial port's modem-control lines, preloaded into RS232 only (LD_PRELOAD).
 * A pseudo-terminal has no such lines, so .NET's SerialPort.Open() fails on RtsEnable = true
 * with "Inappropriate ioctl for device". Where the real ioctl refuses TIOCMGET, TIOCMSET,
 * TIOCMBIS or TIOCMBIC with ENOTTY or EINVAL, this keeps and reports the line bits itself;
 * every other call, and a real port, goes through untouched. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int lines;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, ...);
    va_list args;
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);

    if (!real)
    {
        real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    }
    int result = real(fd, request, arg);
    if (result == -1 && (errno == ENOTTY || errno == EINVAL))
    {
        int *bits = arg;
        switch (request)
        {
        case TIOCMGET: *bits = lines; return 0;
        case TIOCMSET: lines = *bits; return 0;
        case TIOCMBIS: lines |= *bits; return 0;
        case TIOCMBIC: lines &= ~*bits; return 0;
        }
    }
    return result;
}
