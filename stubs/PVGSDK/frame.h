/* Shared by the native stand-ins here: the frames the platform stand-in (np_netsdk.c) sends, which
 * the player (np_playsdk.c) and file (np_filesdk.c) stand-ins read their time from. A frame starts
 * with "NPF1" and the time it was recorded (milliseconds since the epoch, 8 bytes in the machine's
 * byte order); the camera's name follows. */
#include <stdint.h>
#include <string.h>

#define FRAME_HEAD 12

static inline void frame_make(unsigned char *frame, int len, int64_t at, const char *object)
{
    memset(frame, 0, len);
    memcpy(frame, "NPF1", 4);
    memcpy(frame + 4, &at, 8);
    strncpy((char *)frame + FRAME_HEAD, object, len - FRAME_HEAD - 1);
}

/* 1 and the frame's time when data is such a frame; else 0. */
static inline int frame_time(const void *data, int len, int64_t *at)
{
    if (!data || len < FRAME_HEAD || memcmp(data, "NPF1", 4)) return 0;
    memcpy(at, (const char *)data + 4, 8);
    return 1;
}
