/*
 * Stand-in for the video platform's player SDK (np_playsdk.dll, loaded by 011 NP_PlaySDK). The real
 * library decodes and renders video into a window; this plain one renders nothing. It keeps players,
 * OSD and zoom handles, the play state, colours and volume the client sets, counts the data put into
 * each player (its play time is the recorded time of the last platform frame put in, frame.h), and a
 * snapshot writes an 8x8 grey BMP once a player has had data. No hardware decoding is offered. Only
 * the NP_PLAY_* functions 011 calls are exported.
 */
#include "frame.h"
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define ERR_NOT_SUPPORTED -20001
#define ERR_TOO_MANY -20004
#define ERR_HANDLE -20006
#define ERR_PARAM -20008
#define ERR_NEED_DATA -21002
#define ERR_COMMAND -21005
#define MAX 512

enum { FREE, PLAYER, OSD, ZOOM };
enum { CMD_PLAY, CMD_PAUSE, CMD_FAST, CMD_SLOW, CMD_NORMAL, CMD_FULL, CMD_FRAME, CMD_GETTIME, CMD_GETSTATUS, CMD_GETSPEED };

typedef struct { int kind, owner, state, speed, mode, sound, color[4]; int64_t slices, bytes, played; } Handle;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Handle handles[MAX];
static int volume = 50;

static Handle *get(int hd, int kind) { return hd > 0 && hd <= MAX && handles[hd - 1].kind == kind ? &handles[hd - 1] : NULL; }

static int create(int kind, int owner, int *hd)
{
    *hd = 0;
    if (owner && !get(owner, PLAYER)) return ERR_HANDLE;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX && !*hd; i++)
        if (handles[i].kind == FREE) { handles[i] = (Handle){kind, owner, CMD_PLAY, 0, 1, 0, {50, 50, 50, 50}, 0, 0, 0}; *hd = i + 1; }
    pthread_mutex_unlock(&lock);
    return *hd ? 0 : ERR_TOO_MANY;
}

static int release(int hd, int kind)
{
    pthread_mutex_lock(&lock);
    Handle *h = get(hd, kind);
    if (h) h->kind = FREE;
    for (int i = 0; h && kind == PLAYER && i < MAX; i++)
        if (handles[i].owner == hd) handles[i].kind = FREE;
    pthread_mutex_unlock(&lock);
    return h ? 0 : ERR_HANDLE;
}

int NP_PLAY_Init(void) { return 0; }
int NP_PLAY_Cleanup(void) { return 0; }
int NP_PLAY_CreatePlayer(int *playHD, int hwnd, int streamType, void *fnOnDecoder, int userParam) { return create(PLAYER, 0, playHD); }
int NP_PLAY_CreateHWPlayer(int *playHD, int hwnd, int streamType, void *fnOnDecoder, int userParam) { *playHD = 0; return ERR_NOT_SUPPORTED; }
int NP_PLAY_SetHwDecType(int hwDecodeType, int *support) { *support = 0; return 0; }
int NP_PLAY_ReleasePlayer(int playHD) { return release(playHD, PLAYER); }

int NP_PLAY_InputData(int playHD, const void *data, int len)
{
    Handle *h = get(playHD, PLAYER);
    if (!h) return ERR_HANDLE;
    if (!data || len <= 0) return ERR_PARAM;
    pthread_mutex_lock(&lock);
    h->slices++; h->bytes += len;
    frame_time(data, len, &h->played);
    pthread_mutex_unlock(&lock);
    return 0;
}

int NP_PLAY_PlayControl(int playHD, int cmd, int inParam, int64_t *outParam)
{
    Handle *h = get(playHD, PLAYER);
    *outParam = 0;
    if (!h) return ERR_HANDLE;
    switch (cmd) {
    case CMD_PLAY: case CMD_PAUSE: case CMD_FULL: case CMD_FRAME: h->state = cmd; break;
    case CMD_FAST: if (h->speed < 4) h->speed++; break;
    case CMD_SLOW: if (h->speed > -4) h->speed--; break;
    case CMD_NORMAL: h->speed = 0; h->state = CMD_PLAY; break;
    case CMD_GETTIME: *outParam = h->played; return 0;
    case CMD_GETSTATUS: *outParam = h->state; return 0;
    case CMD_GETSPEED: break;
    default: return ERR_COMMAND;
    }
    *outParam = h->speed;
    return 0;
}

int NP_PLAY_ClearPlayBuffer(int playHD) { return get(playHD, PLAYER) ? 0 : ERR_HANDLE; }
int NP_PLAY_SetPlayMode(int playHD, int mode) { Handle *h = get(playHD, PLAYER); if (!h) return ERR_HANDLE; h->mode = mode; return 0; }
int NP_PLAY_SoundEnable(int playHD, int enable) { Handle *h = get(playHD, PLAYER); if (!h) return ERR_HANDLE; h->sound = enable; return 0; }
int NP_PLAY_StreamOSDInfoEnable(int playHD, int id, int enable) { return get(playHD, PLAYER) ? 0 : ERR_HANDLE; }
int NP_PLAY_SetAudioCallback(int playHD, void *fnOnAudio, int userParam) { return get(playHD, PLAYER) ? 0 : ERR_HANDLE; }

int NP_PLAY_CapturePicture(int playHD, const char *fileName)
{
    Handle *h = get(playHD, PLAYER);
    if (!h) return ERR_HANDLE;
    if (!h->slices) return ERR_NEED_DATA;
    FILE *f = fileName ? fopen(fileName, "wb") : NULL;
    if (!f) return ERR_PARAM;
    unsigned char bmp[54 + 8 * 8 * 3] = {'B', 'M'};
    uint32_t fields[] = {sizeof bmp, 0, 54, 40, 8, 8};
    memcpy(bmp + 2, fields, 4); memcpy(bmp + 10, fields + 2, 16);
    bmp[26] = 1; bmp[28] = 24;
    memset(bmp + 54, 0x80, 8 * 8 * 3);
    size_t written = fwrite(bmp, 1, sizeof bmp, f);
    fclose(f);
    return written == sizeof bmp ? 0 : ERR_PARAM;
}

int NP_PLAY_GetColor(int playHD, int *brightness, int *contrast, int *saturation, int *hue)
{
    Handle *h = get(playHD, PLAYER);
    if (!h) return ERR_HANDLE;
    *brightness = h->color[0]; *contrast = h->color[1]; *saturation = h->color[2]; *hue = h->color[3];
    return 0;
}

int NP_PLAY_SetColor(int playHD, int brightness, int contrast, int saturation, int hue)
{
    Handle *h = get(playHD, PLAYER);
    if (!h) return ERR_HANDLE;
    int c[4] = {brightness, contrast, saturation, hue};
    memcpy(h->color, c, sizeof c);
    return 0;
}

int NP_PLAY_CreateZoomRect(int playHD, int *zoomHD, const void *rect, int hwnd) { return create(ZOOM, playHD, zoomHD); }
int NP_PLAY_SetZoomRect(int zoomHD, const void *rect) { return get(zoomHD, ZOOM) ? 0 : ERR_HANDLE; }
int NP_PLAY_ReleaseZoomRect(int zoomHD) { return release(zoomHD, ZOOM); }
int NP_PLAY_CreateOSD(int playHD, int *osdHD, int type, const void *osdInfo) { return create(OSD, playHD, osdHD); }
int NP_PLAY_SetOSD(int osdHD, int type, const void *osdInfo) { return get(osdHD, OSD) ? 0 : ERR_HANDLE; }
int NP_PLAY_ReleaseOSD(int osdHD) { return release(osdHD, OSD); }

int NP_PLAY_GetMasterVolume(int *vol) { *vol = volume; return 0; }
int NP_PLAY_SetMasterVolume(int vol) { volume = vol; return 0; }

/* The machine has no sound card here: audio capture opens and starts, and never delivers data. */
static void *audioIn;
int NP_PLAY_OpenSystemAudioIn(int channels, int bitsPerSample, int samplesPerSec, void *fnCallBack, int userParam)
{ if (!fnCallBack) return ERR_PARAM; audioIn = fnCallBack; return 0; }
int NP_PLAY_StartSystemAudioIn(void) { return audioIn ? 0 : ERR_HANDLE; }
int NP_PLAY_StopSystemAudioIn(void) { return audioIn ? 0 : ERR_HANDLE; }
void NP_PLAY_CloseSystemAudioIn(void) { audioIn = NULL; }
