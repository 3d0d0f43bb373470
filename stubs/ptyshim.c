/*
 * ptyshim.c - part of the device stand-in (see thermotor_standin.py), not part of the project.
 *
 * An LD_PRELOAD shim for running Mono's System.IO.Ports.SerialPort on a pseudo-terminal.
 * SerialPort.Open sets DTR and RTS (TIOCMGET then TIOCMSET), and the DtrEnable/RtsEnable,
 * CtsHolding/DsrHolding/CDHolding members read or change the modem lines the same way; a
 * pseudo-terminal has no modem lines and refuses these ioctls with ENOTTY ("Inappropriate ioctl
 * for device"). On a terminal that refuses them, this shim answers the four modem-line ioctls
 * with success, keeping the lines per descriptor (DSR, CTS and CD read as raised). Every other
 * ioctl, and these on a real serial port, pass straight through.
 *
 * Build: gcc -shared -fPIC -O2 -o ptyshim.so ptyshim.c -ldl
 * Use:   LD_PRELOAD=/path/to/ptyshim.so mono Program.exe
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

#define MAX_FDS 1024

static int (*real_ioctl)(int, unsigned long, ...);
static int lines[MAX_FDS];

int ioctl(int fd, unsigned long request, ...)
{
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    int result = real_ioctl(fd, request, arg);
    if (result != -1 || errno != ENOTTY || fd < 0 || fd >= MAX_FDS || !isatty(fd))
        return result;

    int *bits = arg;
    int raised = TIOCM_DSR | TIOCM_CTS | TIOCM_CAR;
    switch (request)
    {
    case TIOCMGET: *bits = lines[fd] | raised; break;
    case TIOCMSET: lines[fd] = *bits & (TIOCM_DTR | TIOCM_RTS); break;
    case TIOCMBIS: lines[fd] |= *bits & (TIOCM_DTR | TIOCM_RTS); break;
    case TIOCMBIC: lines[fd] &= ~*bits; break;
    default: return result;
    }
    errno = 0;
    return 0;
}
