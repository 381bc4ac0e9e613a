/*
 * Stand-in for the video platform's file SDK (np_filesdk.dll, loaded by 011 NP_FileSDK): writes the
 * stream slices a client records or downloads into a real file and reads them back for local
 * playback. The file format is this stand-in's own: "MBF1", then per slice a 4-byte length and an
 * 8-byte time, both in the machine's byte order, then the slice's bytes. The time is the one a
 * platform frame carries (frame.h: when it was recorded, milliseconds since the epoch); other data
 * gets the milliseconds since the file was opened for writing. Only the NP_FILE_* functions 011
 * calls are exported.
 */
#include "frame.h"
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define ERR_HANDLE -20006
#define ERR_PARAM -20008
#define ERR_TOO_MANY -20004
#define ERR_OPEN -10106
#define ERR_WRITE -10108
#define ERR_END -20028
#define MAX 256

typedef struct { FILE *file; int writable; int64_t opened; } File;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static File files[MAX];
static const char magic[4] = {'M', 'B', 'F', '1'};

static int64_t now_ms(void)
{
    struct timespec ts; clock_gettime(CLOCK_MONOTONIC, &ts);
    return (int64_t)ts.tv_sec * 1000 + ts.tv_nsec / 1000000;
}

static File *get(int hd, int writable) { return hd > 0 && hd <= MAX && files[hd - 1].file && files[hd - 1].writable == writable ? &files[hd - 1] : NULL; }

static int open_file(const char *fileName, int writable, int *hd)
{
    *hd = 0;
    if (!fileName || !*fileName) return ERR_PARAM;
    FILE *f = fopen(fileName, writable ? "wb" : "rb");
    char head[4];
    if (!f) return ERR_OPEN;
    if (writable ? fwrite(magic, 1, 4, f) != 4 : fread(head, 1, 4, f) != 4 || memcmp(head, magic, 4)) { fclose(f); return ERR_OPEN; }
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX && !*hd; i++)
        if (!files[i].file) { files[i] = (File){f, writable, now_ms()}; *hd = i + 1; }
    pthread_mutex_unlock(&lock);
    if (!*hd) fclose(f);
    return *hd ? 0 : ERR_TOO_MANY;
}

static int close_file(int hd, int writable)
{
    pthread_mutex_lock(&lock);
    File *f = get(hd, writable);
    if (f) { fclose(f->file); f->file = NULL; }
    pthread_mutex_unlock(&lock);
    return f ? 0 : ERR_HANDLE;
}

int NP_FILE_Init(void) { return 0; }
int NP_FILE_OpenWritbaleFile(const char *fileName, int *writeHD) { return open_file(fileName, 1, writeHD); }
int NP_FILE_CloseWritableFile(int writeHD) { return close_file(writeHD, 1); }
int NP_FILE_OpenReadableFile(const char *fileName, int *readHD) { return open_file(fileName, 0, readHD); }
int NP_FILE_CloseReadableFile(int readHD) { return close_file(readHD, 0); }

/* The calls on an open file take the lock its close takes, so a file closed by another thread (a
   playback stopped while it reads) is never used after it is closed. */
#define LOCKED(call) { pthread_mutex_lock(&lock); int ret = call; pthread_mutex_unlock(&lock); return ret; }

static int write_data(int writeHD, const void *data, int len)
{
    File *f = get(writeHD, 1);
    if (!f) return ERR_HANDLE;
    if (!data || len <= 0) return ERR_PARAM;
    uint32_t size = (uint32_t)len; int64_t at;
    if (!frame_time(data, len, &at)) at = now_ms() - f->opened;
    int ok = fwrite(&size, 4, 1, f->file) == 1 && fwrite(&at, 8, 1, f->file) == 1 && fwrite(data, 1, size, f->file) == size;
    return ok && fflush(f->file) == 0 ? 0 : ERR_WRITE;
}

/* The next slice in memory the caller gives back through NP_FILE_Free; ERR_END after the last. */
static int read_slice(int readHD, void **data, int32_t *len)
{
    File *f = get(readHD, 0);
    uint32_t size; int64_t at;
    *data = NULL; *len = 0;
    if (!f) return ERR_HANDLE;
    if (fread(&size, 4, 1, f->file) != 1 || fread(&at, 8, 1, f->file) != 1) return ERR_END;
    void *buf = malloc(size ? size : 1);
    if (fread(buf, 1, size, f->file) != size) { free(buf); return ERR_END; }
    *data = buf; *len = (int32_t)size;
    return 0;
}

int NP_FILE_Free(void *ptr) { free(ptr); return 0; }

/* Walks the slices from the first without moving the reading position: the time of the first
   (the file's base time) and of the last; ERR_END when the file holds none. */
static int slice_times(File *f, int64_t *first, int64_t *last)
{
    uint32_t size; int64_t at; long keep = ftell(f->file); int n = 0;
    fseek(f->file, 4, SEEK_SET);
    while (fread(&size, 4, 1, f->file) == 1 && fread(&at, 8, 1, f->file) == 1 && fseek(f->file, size, SEEK_CUR) == 0) {
        if (!n++) *first = at;
        *last = at;
    }
    fseek(f->file, keep, SEEK_SET);
    return n ? 0 : ERR_END;
}

/* Moves reading to the first slice pos milliseconds or more after the first. */
static int set_pos(int readHD, int pos)
{
    File *f = get(readHD, 0);
    uint32_t size; int64_t at, first, last;
    if (!f) return ERR_HANDLE;
    if (pos < 0) return ERR_PARAM;
    if (slice_times(f, &first, &last)) return ERR_END;
    fseek(f->file, 4, SEEK_SET);
    for (;;) {
        long start = ftell(f->file);
        if (fread(&size, 4, 1, f->file) != 1 || fread(&at, 8, 1, f->file) != 1) return ERR_END;
        if (at - first >= pos) return fseek(f->file, start, SEEK_SET);
        fseek(f->file, size, SEEK_CUR);
    }
}

static int base_time(int readHD, int64_t *time)
{
    File *f = get(readHD, 0); int64_t last;
    *time = 0;
    return f ? slice_times(f, time, &last) : ERR_HANDLE;
}

/* Milliseconds from the first slice to the last. */
static int duration(int readHD, int *len)
{
    File *f = get(readHD, 0); int64_t first, last;
    *len = 0;
    if (!f) return ERR_HANDLE;
    int ret = slice_times(f, &first, &last);
    if (!ret) *len = (int)(last - first);
    return ret;
}

int NP_FILE_WriteData(int writeHD, const void *data, int len) LOCKED(write_data(writeHD, data, len))
int NP_FILE_ReadSlice(int readHD, void **data, int32_t *len) LOCKED(read_slice(readHD, data, len))
int NP_FILE_SetPos(int readHD, int pos) LOCKED(set_pos(readHD, pos))
int NP_FILE_GetBaseTime(int readHD, int64_t *time) LOCKED(base_time(readHD, time))
int NP_FILE_GetDuration(int readHD, int *len) LOCKED(duration(readHD, len))
