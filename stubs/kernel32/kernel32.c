/*
 * Stand-in for the two kernel32 functions 004 FileAccessHelper calls (Windows' own, so absent under
 * Mono): _lopen opens a file and gives a handle, or HFILE_ERROR (-1) when the file can't be opened
 * for the access asked or another process holds it exclusively (an exclusive lock on it);
 * CloseHandle closes such a handle. The OF_SHARE_* bits of the mode are not looked at.
 */
#include <fcntl.h>
#include <stdint.h>
#include <sys/file.h>
#include <unistd.h>

#define OF_WRITE 1
#define OF_READWRITE 2
#define HFILE_ERROR ((intptr_t)-1)

intptr_t _lopen(const char *path, int mode)
{
    int access = mode & 3;
    int fd = open(path, access == OF_READWRITE ? O_RDWR : access == OF_WRITE ? O_WRONLY : O_RDONLY);
    if (fd < 0)
        return HFILE_ERROR;
    if (flock(fd, LOCK_SH | LOCK_NB) != 0) {
        close(fd);
        return HFILE_ERROR;
    }
    flock(fd, LOCK_UN);
    return fd;
}

int CloseHandle(intptr_t handle)
{
    return close((int)handle) == 0;
}
