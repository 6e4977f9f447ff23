/*
 * Stand-in part of the fiscal printer device (see fiscal_printer.py): an LD_PRELOAD library for
 * Mono's SerialPort. A pty has no modem lines, so Linux answers TIOCMGET, TIOCMSET, TIOCMBIS and
 * TIOCMBIC with ENOTTY and SerialPort.Open fails. This library answers those four from a kept
 * set of lines; every other ioctl goes to the kernel.
 *
 * Build: gcc -shared -fPIC -o serial_pty.so serial_pty.c
 */
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/syscall.h>
#include <unistd.h>

static int linii = TIOCM_DSR | TIOCM_CTS | TIOCM_CD;

int ioctl(int fd, unsigned long cerere, ...)
{
    va_list ap;
    va_start(ap, cerere);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    switch (cerere) {
    case TIOCMGET: *(int *)arg = linii; return 0;
    case TIOCMSET: linii = *(int *)arg; return 0;
    case TIOCMBIS: linii |= *(int *)arg; return 0;
    case TIOCMBIC: linii &= ~*(int *)arg; return 0;
    }
    return syscall(SYS_ioctl, fd, cerere, arg);
}
