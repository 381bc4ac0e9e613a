/*
 * Stand-in for the kernel32 functions the project calls (Windows' own, so absent under Mono).
 * 004 FileAccessHelper's: _lopen opens a file and gives a handle, or HFILE_ERROR (-1) when the file
 * can't be opened for the access asked or another process holds it exclusively (an exclusive lock
 * on it); CloseHandle closes such a handle. The OF_SHARE_* bits of the mode are not looked at.
 * 011 MDownloadRecordControl's: GetDiskFreeSpaceExA, the free and total bytes of the file system
 * holding a path (the root 011 passes, e.g. "/"), read with statvfs.
 */
#include <fcntl.h>
#include <stdint.h>
#include <sys/file.h>
#include <sys/statvfs.h>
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

int GetDiskFreeSpaceExA(const char *path, int64_t *freeToCaller, int64_t *total, int64_t *totalFree)
{
    struct statvfs fs;
    if (!path || statvfs(path, &fs) != 0)
        return 0;
    *freeToCaller = (int64_t)fs.f_bavail * fs.f_frsize;
    *total = (int64_t)fs.f_blocks * fs.f_frsize;
    *totalFree = (int64_t)fs.f_bfree * fs.f_frsize;
    return 1;
}
