/*
 * Stand-in for the video platform's network SDK (np_netsdk.dll, loaded by 011 NP_NetSDK).
 * The real library talks to a platform that commands cameras, recorders and monitors; this one is a
 * plain in-process replacement that answers by rule from a small data file, np_platform.txt beside
 * the library (or the file named by NP_PLATFORM_DATA): the platform's address and title, its users,
 * organisation groups, objects (with the JSON info the client parses) and recordings (each on a
 * storage level: 0 the platform's, 1 and up the front device's). Logins are checked against it and
 * get session handles; streams give handles and send generated frames (frame.h) from a thread, a
 * recorded one a frame for each second its camera's recordings on the level asked cover, stamped
 * with that second; recordings, transfers, user data, logs and tags the client sets are kept in
 * memory.
 * Only the NP_NET_* functions 011 calls are exported, plus NP_STANDIN_* for the tests: raising an
 * event to the subscribed callbacks and reading the PTZ commands a camera got.
 */
#include "datafile.h"
#include "frame.h"
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define ERR_NO_USER -10061
#define ERR_PASSWORD -10062
#define ERR_CONNECT -10022
#define ERR_STARTED -10028
#define ERR_NOT_STARTED -10029
#define ERR_NO_FILE_DATA -10105
#define ERR_NOT_SUPPORTED -20001
#define ERR_TOO_MANY -20004
#define ERR_HANDLE -20006
#define ERR_OBJECT -20007
#define ERR_PARAM -20008
#define ERR_NO_RECORD -20009
#define ERR_NOT_EXIST -20015
#define ERR_LOGIN -20020
#define ERR_NO_KEY -20023
#define ERR_BUFFER -20033

#define TYPE_CAMERA 0x10
#define TYPE_MONITOR 0x20
#define TYPE_AUDIO 0x40
#define MAX 256
#define FRAME_LEN 512

typedef int (*ListObjFn)(const char *, int, int, const char *, const char *);
typedef void (*OnlineUsersFn)(int, const char *, const char *, const char *, const char *, const char *, const char *, int);
typedef void (*TransferStatusFn)(int, const char *, const char *, const char *, const char *, const char *, const char *);
typedef int (*ListSegmentsFn)(int, int, const char *, const char *, const char *);
typedef void (*EventFn)(int, int, const char *, const char *, const char *, int, int);
typedef void (*StreamDataFn)(int, int, void *, int);
typedef void (*StreamDataExFn)(int, int, void *, int, int64_t);
typedef void (*StreamMsgFn)(int, int, int);
typedef int (*QueryLogFn)(int, const char *, int);
typedef int (*QueryTagFn)(const char *, int);
typedef void (*TagNamesFn)(const char *, int);

typedef struct { char name[64], password[64]; int level; char *userData; unsigned char finger[256]; int fingerLen; } User;
typedef struct { char id[64], title[128], parent[64]; } Group;
typedef struct { char group[64], addr[64]; } Pvg;
typedef struct { int type; char name[128]; char *info; int lastCmd, lastParam, ptzCount; char recordStart[32]; } Object;
typedef struct { char camera[128], begin[32], end[32]; int level; } Record;
typedef struct { int used, user; EventFn onEvent; int eventParam; } Session;
typedef struct { char source[128], target[128], user[64]; } Transfer;
typedef struct { int type; long long at; char *info; } LogEntry;
typedef struct { int id, type, level; char *name, *time, *channel, *description, *user, *created; } Tag;
typedef struct {
    int used; volatile int stop; int kind, level, end; long long from, to, at; double speed; int mode, userParam; char object[128];
    StreamDataFn onData; StreamDataExFn onDataEx; StreamMsgFn onMsg; pthread_t thread;
} Stream;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int loaded, port, userCount, groupCount, pvgCount, objectCount, recordCount, transferCount, logCount, tagCount, lastTagId;
static char address[64], title[128];
static User users[MAX]; static Group groups[MAX]; static Pvg pvgs[MAX]; static Object objects[MAX];
static Record records[MAX * 4]; static Session sessions[MAX]; static Transfer transfers[MAX];
static LogEntry logs[MAX * 4]; static Tag tags[MAX * 4]; static Stream streams[MAX];

enum { LIVE, PLAYBACK, DOWNLOAD, AUDIO };

static void now_text(char *buf, size_t len, int millis)
{
    time_t t = time(NULL); struct tm tm; localtime_r(&t, &tm);
    strftime(buf, len, millis ? "%Y-%m-%d %H:%M:%S.000" : "%Y-%m-%d %H:%M:%S", &tm);
}

/* Seconds since the epoch of "yyyy-MM-dd HH:mm:ss[.fff]" read as local time; -1 when it isn't one. */
static long long text_time(const char *s)
{
    struct tm tm = {0};
    if (!s || sscanf(s, "%d-%d-%d %d:%d:%d", &tm.tm_year, &tm.tm_mon, &tm.tm_mday, &tm.tm_hour, &tm.tm_min, &tm.tm_sec) != 6) return -1;
    tm.tm_year -= 1900; tm.tm_mon -= 1; tm.tm_isdst = -1;
    return (long long)mktime(&tm);
}

/* Whether a time lies in from..to, either end left open when it is -1 (no time given). */
static int within(long long at, long long from, long long to)
{
    return (from < 0 || at >= from) && (to < 0 || at <= to);
}

static int copy_out(const char *value, char *buf, int len, int *realLen)
{
    int need = (int)strlen(value) + 1;
    if (realLen) *realLen = need;
    if (!buf || len < need) return ERR_BUFFER;
    memcpy(buf, value, need);
    return 0;
}

/* The value of "key" in a flat JSON object, strings without their quotes and escapes; 0 when absent
 * or null. */
static int json_value(const char *json, const char *key, char *out, size_t outLen)
{
    char pattern[128]; snprintf(pattern, sizeof pattern, "\"%s\"", key);
    const char *p = json ? strstr(json, pattern) : NULL;
    if (!p) return 0;
    p = strchr(p + strlen(pattern), ':');
    if (!p) return 0;
    for (p++; *p == ' '; p++) ;
    size_t n = 0;
    if (*p == '"')
        for (p++; *p && *p != '"' && n + 1 < outLen; p++) out[n++] = *p == '\\' && p[1] ? (*++p == 'n' ? '\n' : *p == 't' ? '\t' : *p) : *p;
    else for (; *p && *p != ',' && *p != '}' && *p != ' ' && n + 1 < outLen; p++) out[n++] = *p;
    out[n] = 0;
    if (!strcmp(out, "null")) return out[0] = 0;
    return 1;
}

/* The JSON object json with the members in first (text such as "key":"value") put before its own. */
static void json_with(char *out, size_t size, const char *first, const char *json)
{
    const char *rest = json && json[0] == '{' ? json + 1 : "}";
    snprintf(out, size, "{%s%s%s", first, *rest == '}' ? "" : ",", rest);
}

static char *dup_text(const char *s) { return strdup(s ? s : ""); }

/* A user's enrolled finger vein: the image's bytes in hex, kept without the zero bytes it ends in. */
static void enroll_finger(const char *name, const char *hex)
{
    for (int u = 0; u < userCount; u++) {
        if (strcmp(users[u].name, name)) continue;
        int n = 0; unsigned int byte;
        while (n < (int)sizeof users[u].finger && sscanf(hex + 2 * n, "%2x", &byte) == 1) users[u].finger[n++] = (unsigned char)byte;
        while (n > 0 && !users[u].finger[n - 1]) n--;
        users[u].fingerLen = n;
    }
}

static void load_data(void)
{
    char path[1024];
    data_path(path, sizeof path, "NP_PLATFORM_DATA", "np_platform.txt", (void *)load_data);
    FILE *f = fopen(path, "r");
    if (!f) return;
    char line[2048];
    while (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        if (!line[0] || line[0] == '#') continue;
        char *field[4] = {line, "", "", ""}; /* the last field keeps any '|' of its own */
        for (int i = 1; i < 4; i++) { char *bar = strchr(field[i - 1], '|'); if (!bar) break; *bar = 0; field[i] = bar + 1; }
        if (!strcmp(field[0], "server")) { snprintf(address, sizeof address, "%s", field[1]); port = atoi(field[2]); snprintf(title, sizeof title, "%s", field[3]); }
        else if (!strcmp(field[0], "user") && userCount < MAX) { User *u = &users[userCount++]; snprintf(u->name, 64, "%s", field[1]); snprintf(u->password, 64, "%s", field[2]); u->level = atoi(field[3]); }
        else if (!strcmp(field[0], "finger")) enroll_finger(field[1], field[2]);
        else if (!strcmp(field[0], "group") && groupCount < MAX) { Group *g = &groups[groupCount++]; snprintf(g->id, 64, "%s", field[1]); snprintf(g->title, 128, "%s", field[2]); snprintf(g->parent, 64, "%s", field[3]); }
        else if (!strcmp(field[0], "pvg") && pvgCount < MAX) { snprintf(pvgs[pvgCount].group, 64, "%s", field[1]); snprintf(pvgs[pvgCount++].addr, 64, "%s", field[2]); }
        else if (!strcmp(field[0], "object") && objectCount < MAX) { Object *o = &objects[objectCount++]; o->type = atoi(field[1]); snprintf(o->name, 128, "%s", field[2]); o->info = dup_text(field[3]); o->lastCmd = -1; }
        else if (!strcmp(field[0], "record") && recordCount < MAX * 4) {
            Record *r = &records[recordCount++]; char *level = strchr(field[3], '|');
            if (level) { *level = 0; r->level = atoi(level + 1); }
            snprintf(r->camera, 128, "%s", field[1]); snprintf(r->begin, 32, "%s", field[2]); snprintf(r->end, 32, "%s", field[3]);
        }
    }
    fclose(f);
    loaded = 1;
}

static Session *session(int hd) { return hd > 0 && hd <= MAX && sessions[hd - 1].used ? &sessions[hd - 1] : NULL; }

/* The object a name names: the name as listed, or with the platform's "@address" after it. */
static Object *object(const char *name)
{
    if (!name) return NULL;
    size_t len = strcspn(name, "@&");
    for (int i = 0; i < objectCount; i++)
        if (strlen(objects[i].name) == len && !strncmp(objects[i].name, name, len)) return &objects[i];
    return NULL;
}

static int info_int(const Object *o, const char *key) { char v[32]; return json_value(o->info, key, v, sizeof v) ? atoi(v) : 0; }

/* The version of this stand-in, for the About window. */
int NP_NET_GetSDK_Version(char *infoBuf, int len, int *realLen) { return copy_out("stand-in 1.0", infoBuf, len, realLen); }

int NP_NET_Init(void) { pthread_mutex_lock(&lock); if (!loaded) load_data(); pthread_mutex_unlock(&lock); return loaded ? 0 : ERR_NO_FILE_DATA; }

static int open_session(int u, int *userHD)
{
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX; i++)
        if (!sessions[i].used) { sessions[i] = (Session){1, u, NULL, 0}; *userHD = i + 1; break; }
    pthread_mutex_unlock(&lock);
    return *userHD ? 0 : ERR_TOO_MANY;
}

int NP_NET_Login(int *userHD, const char *ipOrHost, int portNo, const char *userName, const char *passwd)
{
    *userHD = 0;
    if (!loaded) return ERR_NO_FILE_DATA;
    if (!ipOrHost || strcmp(ipOrHost, address) || portNo != port) return ERR_CONNECT;
    for (int u = 0; u < userCount; u++) {
        if (strcmp(users[u].name, userName ? userName : "")) continue;
        if (strcmp(users[u].password, passwd ? passwd : "")) return ERR_PASSWORD;
        return open_session(u, userHD);
    }
    return ERR_NO_USER;
}

/* The finger image (the reader's bytes, the rest of the buffer zero) logs in the user whose enrolled
 * finger it is; a finger enrolled for nobody is refused. */
int NP_NET_LoginByFingerModel(int *userHD, const char *ipOrHost, int portNo, const char *domain, const unsigned char *img, int len)
{
    *userHD = 0;
    if (!loaded) return ERR_NO_FILE_DATA;
    if (!ipOrHost || strcmp(ipOrHost, address) || portNo != port) return ERR_CONNECT;
    while (img && len > 0 && !img[len - 1]) len--;
    for (int u = 0; img && u < userCount; u++)
        if (users[u].fingerLen && users[u].fingerLen == len && !memcmp(users[u].finger, img, len)) return open_session(u, userHD);
    return ERR_LOGIN;
}

int NP_NET_Logout(int userHD)
{
    pthread_mutex_lock(&lock);
    Session *s = session(userHD);
    if (s) s->used = 0;
    pthread_mutex_unlock(&lock);
    return s ? 0 : ERR_HANDLE;
}

int NP_NET_IsConnected(int userHD, int *connect) { *connect = session(userHD) != NULL; return 0; }

int NP_NET_GetServerTitle(int userHD, const char *serverName, char *infoBuf, int len, int *realLen)
{
    return session(userHD) ? copy_out(title, infoBuf, len, realLen) : ERR_HANDLE;
}

int NP_NET_GetOnlineUsers(int userHD, const char *serName, OnlineUsersFn fn, int userParam)
{
    if (!session(userHD)) return ERR_HANDLE;
    for (int i = 0; i < MAX; i++)
        if (sessions[i].used) fn(userParam, users[sessions[i].user].name, "", address, "", "", "", users[sessions[i].user].level);
    return 0;
}

/* Organisation as JSON: {"groups":[{"id","title","parentid"}...],"pvgs":[{"id","addr"}...]}. */
static char *organization(void)
{
    size_t size = 64 + (size_t)(groupCount + pvgCount) * 320; char *s = malloc(size); size_t n = 0;
    n += snprintf(s + n, size - n, "{\"groups\":[");
    for (int i = 0; i < groupCount; i++)
        n += snprintf(s + n, size - n, "%s{\"id\":\"%s\",\"title\":\"%s\",\"parentid\":\"%s\"}", i ? "," : "", groups[i].id, groups[i].title, groups[i].parent);
    n += snprintf(s + n, size - n, "],\"pvgs\":[");
    for (int i = 0; i < pvgCount; i++)
        n += snprintf(s + n, size - n, "%s{\"id\":\"%s\",\"addr\":\"%s\"}", i ? "," : "", pvgs[i].group, pvgs[i].addr);
    snprintf(s + n, size - n, "]}");
    return s;
}

int NP_NET_GetOrganization(int userHD, char *buf, int *bufLen, int *dataLen, int *orgCount, int *pvgCountOut)
{
    if (!session(userHD)) return ERR_HANDLE;
    char *org = organization();
    *orgCount = groupCount; *pvgCountOut = pvgCount;
    int ret = buf ? copy_out(org, buf, *bufLen, dataLen) : (*dataLen = (int)strlen(org) + 1, 0);
    free(org);
    return ret;
}

int NP_NET_ParseOrganizationInfo(const char *info, int type, int index, const char *key, char *valueBuf, int len, int *realLen)
{
    const char *p = info && (type == 1 || type == 2) ? strstr(info, type == 1 ? "\"groups\":[" : "\"pvgs\":[") : NULL;
    const char *arrayEnd = p ? strchr(p, ']') : NULL;
    for (int i = 0; p && i <= index; i++) p = strchr(p + 1, '{');
    if (!p || index < 0 || p > arrayEnd) return ERR_PARAM;
    char item[1024], value[256];
    snprintf(item, sizeof item, "%.*s", (int)(strchr(p, '}') - p + 1), p);
    if (!json_value(item, key, value, sizeof value)) return ERR_NO_KEY;
    return copy_out(value, valueBuf, len, realLen);
}

int NP_NET_InfoParseKeyValue(const char *objInfo, const char *key, char *valueBuf, int len, int *realLen)
{
    char value[1024];
    if (valueBuf && len > 0) valueBuf[0] = 0;
    if (!json_value(objInfo, key, value, sizeof value)) { if (realLen) *realLen = 0; return ERR_NO_KEY; }
    return copy_out(value, valueBuf, len, realLen);
}

int NP_NET_InfoParseIntKeyValue(const char *objInfo, const char *key, int *value)
{
    char text[64];
    *value = 0;
    if (!json_value(objInfo, key, text, sizeof text)) return ERR_NO_KEY;
    *value = atoi(text);
    return 0;
}

int NP_NET_ListObjects(int userHD, int objType, const char *serName, int *count, ListObjFn fn, const char *userParam)
{
    *count = 0;
    if (!session(userHD)) return ERR_HANDLE;
    if (serName && *serName && strcmp(serName, address)) return ERR_OBJECT;
    for (int i = 0; i < objectCount; i++)
        if (objects[i].type == objType) { (*count)++; if (fn && !fn(userParam, userHD, objType, objects[i].name, objects[i].info)) break; }
    return 0;
}

int NP_NET_GetObjectStatus(int userHD, int objType, const char *name, int *status)
{
    Object *o = object(name);
    if (!session(userHD)) return ERR_HANDLE;
    if (!o) return ERR_OBJECT;
    *status = info_int(o, "status");
    return 0;
}

int NP_NET_GetCameraStatus(int userHD, const char *serverName, char *buf, int len, int *realLen)
{
    if (!session(userHD)) return ERR_HANDLE;
    size_t size = 8 + (size_t)objectCount * 180, n = 0; char *s = malloc(size);
    n += snprintf(s + n, size - n, "[");
    for (int i = 0; i < objectCount; i++)
        if (objects[i].type == TYPE_CAMERA)
            n += snprintf(s + n, size - n, "%s{\"name\":\"%s\",\"status\":%d}", n > 1 ? "," : "", objects[i].name, info_int(&objects[i], "status"));
    snprintf(s + n, size - n, "]");
    int ret = copy_out(s, buf, len, realLen);
    free(s);
    return ret;
}

/* Known object of the given type for a valid session: 0; else the error. */
static int check(int userHD, const char *name, int type, Object **out)
{
    Object *o = object(name);
    if (!session(userHD)) return ERR_HANDLE;
    if (!o || (type && o->type != type)) return ERR_OBJECT;
    if (out) *out = o;
    return 0;
}

int NP_NET_StartTransfer(int userHD, const char *source, const char *target)
{
    int ret = check(userHD, source, TYPE_CAMERA, NULL);
    if (!ret) ret = check(userHD, target, TYPE_MONITOR, NULL);
    if (ret) return ret;
    pthread_mutex_lock(&lock);
    int i = 0;
    while (i < transferCount && strcmp(transfers[i].target, target)) i++;
    if (i == transferCount && transferCount < MAX) transferCount++;
    if (i < MAX) {
        snprintf(transfers[i].source, 128, "%s", source); snprintf(transfers[i].target, 128, "%s", target);
        snprintf(transfers[i].user, 64, "%s", users[session(userHD)->user].name);
    }
    pthread_mutex_unlock(&lock);
    return i < MAX ? 0 : ERR_TOO_MANY;
}

int NP_NET_StopTransfer(int userHD, const char *target)
{
    int ret = check(userHD, target, TYPE_MONITOR, NULL);
    if (ret) return ret;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < transferCount; i++)
        if (!strcmp(transfers[i].target, target)) { transfers[i] = transfers[--transferCount]; break; }
    pthread_mutex_unlock(&lock);
    return 0;
}

int NP_NET_GetTransferStatus(int userHD, const char *serName, TransferStatusFn fn, int userParam)
{
    if (!session(userHD)) return ERR_HANDLE;
    pthread_mutex_lock(&lock);
    int n = transferCount; Transfer copy[MAX]; memcpy(copy, transfers, sizeof(Transfer) * n);
    pthread_mutex_unlock(&lock);
    for (int i = 0; i < n; i++) fn(userParam, copy[i].source, copy[i].target, copy[i].user, "", "", "");
    return 0;
}

/* PTZ: known cameras that have a PTZ (avType 1) take every command; each keeps the last it took. */
static int ptz(int userHD, const char *avPath, int cmd, int param)
{
    Object *o;
    int ret = check(userHD, avPath, TYPE_CAMERA, &o);
    if (ret) return ret;
    if (info_int(o, "avType") != 1) return ERR_NOT_SUPPORTED;
    pthread_mutex_lock(&lock);
    o->lastCmd = cmd; o->lastParam = param; o->ptzCount++;
    pthread_mutex_unlock(&lock);
    return 0;
}

int NP_NET_PtzControl(int userHD, const char *avPath, int cmd, int param) { return ptz(userHD, avPath, cmd, param); }
int NP_NET_PtzControlEx(int userHD, const char *avPath, int cmd, const char *param) { return ptz(userHD, avPath, cmd, param ? atoi(param) : 0); }
int NP_NET_PtzControl3D(int userHD, const char *avPath, int direct, float x, float y, float w, float h) { return ptz(userHD, avPath, 30, direct); }
int NP_NET_PtzLock(int userHD, const char *avPath, int lockTime) { return check(userHD, avPath, TYPE_CAMERA, NULL); }
int NP_NET_SetCameraLevel(int userHD, const char *avPath, int level) { return check(userHD, avPath, TYPE_CAMERA, NULL); }

int NP_NET_StartRecord(int userHD, const char *avPath)
{
    Object *o;
    int ret = check(userHD, avPath, TYPE_CAMERA, &o);
    if (ret) return ret;
    pthread_mutex_lock(&lock);
    ret = o->recordStart[0] ? ERR_STARTED : 0;
    if (!ret) now_text(o->recordStart, sizeof o->recordStart, 1);
    pthread_mutex_unlock(&lock);
    return ret;
}

int NP_NET_StopRecord(int userHD, const char *avPath)
{
    Object *o;
    int ret = check(userHD, avPath, TYPE_CAMERA, &o);
    if (ret) return ret;
    pthread_mutex_lock(&lock);
    ret = o->recordStart[0] ? 0 : ERR_NOT_STARTED;
    if (!ret && recordCount < MAX * 4) {
        Record *r = &records[recordCount++];
        snprintf(r->camera, 128, "%s", o->name); snprintf(r->begin, 32, "%s", o->recordStart); now_text(r->end, 32, 1); r->level = 0;
    }
    o->recordStart[0] = 0;
    pthread_mutex_unlock(&lock);
    return ret;
}

/* Seconds of [b, e) that the camera's recordings on the level cover. */
static long long recorded_seconds(const char *camera, int level, long long b, long long e)
{
    long long total = 0;
    for (int i = 0; i < recordCount; i++) {
        if (strcmp(records[i].camera, camera) || records[i].level != level) continue;
        long long rb = text_time(records[i].begin), re = text_time(records[i].end);
        if (rb < b) rb = b;
        if (re > e) re = e;
        if (re > rb) total += re - rb;
    }
    return total;
}

int NP_NET_QueryRecord(int userHD, const char *avPath, short vodType, const char *beginTime, const char *endTime, ListSegmentsFn fn, int userParam)
{
    Object *o;
    int ret = check(userHD, avPath, TYPE_CAMERA, &o);
    if (ret) return ret;
    long long b = text_time(beginTime), e = text_time(endTime);
    if (b < 0 || e < b) return ERR_PARAM;
    pthread_mutex_lock(&lock);
    int n = 0; Record found[MAX * 4];
    for (int i = 0; i < recordCount; i++)
        if (!strcmp(records[i].camera, o->name) && records[i].level == vodType && text_time(records[i].begin) < e && text_time(records[i].end) > b) found[n++] = records[i];
    pthread_mutex_unlock(&lock);
    for (int i = 0; i < n && fn(userParam, userHD, avPath, found[i].begin, found[i].end); i++) ;
    return 0;
}

/* Sends the stream's frames: live ones, stamped now, until stopped; recorded ones for each recorded
 * second of the range, stamped with it, forwards (backwards in mode -1) until the range is done. A
 * recorded frame's package number is its second in the range. */
static void *stream_thread(void *arg)
{
    Stream *s = arg;
    unsigned char frame[FRAME_LEN];
    int recorded = s->kind == PLAYBACK || s->kind == DOWNLOAD;
    for (;;) {
        pthread_mutex_lock(&lock);
        long long at = s->at;
        int done = s->stop || (recorded && (at < s->from || at >= s->to));
        int skip = !done && recorded && !recorded_seconds(s->object, s->level, at, at + 1);
        if (!done) s->at += recorded && s->mode < 0 ? -1 : 1;
        pthread_mutex_unlock(&lock);
        if (done) break;
        if (skip) continue;
        struct timespec now; clock_gettime(CLOCK_REALTIME, &now);
        frame_make(frame, FRAME_LEN, recorded ? at * 1000 : (int64_t)now.tv_sec * 1000 + now.tv_nsec / 1000000, s->object);
        if (s->onDataEx) s->onDataEx(s->userParam, (int)(s - streams) + 1, frame, FRAME_LEN, recorded ? at - s->from : at);
        else if (s->onData) s->onData(s->userParam, (int)(s - streams) + 1, frame, FRAME_LEN);
        usleep(s->kind == DOWNLOAD ? 2000 : (useconds_t)(40000 / (s->speed > 0 ? s->speed : 1)));
    }
    if (!s->stop && s->onMsg) s->onMsg(s->userParam, (int)(s - streams) + 1, 0);
    s->end = 1;
    return NULL;
}

static int start_stream(int userHD, int *streamHD, const char *path, int kind, int type, int level, const char *begin, const char *end,
                        StreamDataFn onData, StreamDataExFn onDataEx, StreamMsgFn onMsg, int userParam, int64_t firstFrame)
{
    Object *o;
    *streamHD = 0;
    int ret = check(userHD, path, type, &o);
    if (ret) return ret;
    long long from = 0, to = 0;
    if (kind == PLAYBACK || kind == DOWNLOAD) {
        from = text_time(begin); to = text_time(end);
        pthread_mutex_lock(&lock);
        long long seconds = recorded_seconds(o->name, level, from, to);
        pthread_mutex_unlock(&lock);
        if (seconds <= 0) return ERR_NO_RECORD;
    }
    pthread_mutex_lock(&lock);
    int i = 0;
    while (i < MAX && streams[i].used) i++;
    if (i < MAX) {
        Stream *s = &streams[i];
        *s = (Stream){1, 0, kind, level, 0, from, to, from + (firstFrame > 0 ? firstFrame : 0), 1.0, 0, userParam};
        snprintf(s->object, sizeof s->object, "%s", o->name);
        s->onData = onData; s->onDataEx = onDataEx; s->onMsg = onMsg;
        pthread_create(&s->thread, NULL, stream_thread, s);
        *streamHD = i + 1;
    }
    pthread_mutex_unlock(&lock);
    return i < MAX ? 0 : ERR_TOO_MANY;
}

static Stream *stream(int hd) { return hd > 0 && hd <= MAX && streams[hd - 1].used ? &streams[hd - 1] : NULL; }

static int stop_stream(int hd)
{
    Stream *s = stream(hd);
    if (!s) return ERR_HANDLE;
    s->stop = 1;
    if (pthread_equal(s->thread, pthread_self())) pthread_detach(s->thread);
    else pthread_join(s->thread, NULL);
    s->used = 0;
    return 0;
}

int NP_NET_StartStream(int userHD, int *streamHD, const char *avPath, StreamDataFn fnData, void *fnRobbed, int userParam)
{ return start_stream(userHD, streamHD, avPath, LIVE, TYPE_CAMERA, 0, NULL, NULL, fnData, NULL, NULL, userParam, 0); }
int NP_NET_StartStreamByAsync(int userHD, int *streamHD, const char *avPath, StreamDataFn fnData, void *fnRobbed, int userParam)
{ return start_stream(userHD, streamHD, avPath, LIVE, TYPE_CAMERA, 0, NULL, NULL, fnData, NULL, NULL, userParam, 0); }
int NP_NET_StartPlaybackStream(int userHD, int *streamHD, const char *avPath, short vodType, const char *beginTime, const char *endTime,
                               StreamDataFn fnData, void *fnRobbed, StreamMsgFn fnMsg, int userParam)
{ return start_stream(userHD, streamHD, avPath, PLAYBACK, TYPE_CAMERA, vodType, beginTime, endTime, fnData, NULL, fnMsg, userParam, 0); }
int NP_NET_StartDownloadStream(int userHD, int *streamHD, const char *avPath, short vodType, const char *beginTime, const char *endTime,
                               StreamDataFn fnData, void *fnRobbed, StreamMsgFn fnMsg, int userParam)
{ return start_stream(userHD, streamHD, avPath, DOWNLOAD, TYPE_CAMERA, vodType, beginTime, endTime, fnData, NULL, fnMsg, userParam, 0); }
int NP_NET_StartDownloadStreamEx(int userHD, int *streamHD, const char *avPath, short vodType, const char *beginTime, const char *endTime,
                                 int64_t beginThisPackage, int64_t beginNextPackage, StreamDataExFn fnData, void *fnRobbed, StreamMsgFn fnMsg, int userParam)
{ return start_stream(userHD, streamHD, avPath, DOWNLOAD, TYPE_CAMERA, vodType, beginTime, endTime, NULL, fnData, fnMsg, userParam, beginThisPackage); }
int NP_NET_StartAudio(int userHD, int *audioHD, const char *audioPath, StreamDataFn fnData, int userParam)
{ return start_stream(userHD, audioHD, audioPath, AUDIO, TYPE_AUDIO, 0, NULL, NULL, fnData, NULL, NULL, userParam, 0); }

int NP_NET_StopStream(int streamHD) { return stop_stream(streamHD); }
int NP_NET_StopPlaybackStream(int streamHD) { return stop_stream(streamHD); }
int NP_NET_StopAudio(int audioHD) { return stop_stream(audioHD); }
int NP_NET_InputAudioData(int audioHD, int channels, int bitsPerSample, int samplesPerSec, unsigned char *buf, int size)
{ return stream(audioHD) && stream(audioHD)->kind == AUDIO ? 0 : ERR_HANDLE; }

/* Positions are milliseconds into the range: one frame stands for one recorded second. */
static int get_pos(int hd, int64_t *pos) { Stream *s = stream(hd); if (!s) return ERR_HANDLE; *pos = (s->at - s->from) * 1000; return 0; }
int NP_NET_GetPlaybackStreamPos(int streamHD, int64_t *pos) { return get_pos(streamHD, pos); }
int NP_NET_GetDownloadStreamPos(int streamHD, int64_t *pos) { return get_pos(streamHD, pos); }
int NP_NET_SetPlaybackStreamPos(int streamHD, int64_t pos)
{
    Stream *s = stream(streamHD);
    if (!s || s->kind != PLAYBACK) return s ? ERR_NOT_SUPPORTED : ERR_HANDLE;
    if (pos < 0 || s->from + pos / 1000 > s->to) return ERR_PARAM;
    pthread_mutex_lock(&lock);
    s->at = s->from + pos / 1000;
    pthread_mutex_unlock(&lock);
    return 0;
}
int NP_NET_SetPlaybackSpeed(int streamHD, double speed)
{ Stream *s = stream(streamHD); if (!s) return ERR_HANDLE; if (speed <= 0) return ERR_PARAM; s->speed = speed; return 0; }
int NP_NET_SetPlaybackMode(int streamHD, int mode) { Stream *s = stream(streamHD); if (!s) return ERR_HANDLE; s->mode = mode; return 0; }

int NP_NET_GetUserData(int userHD, char *buf, int bufLen, int *dataLen)
{
    Session *s = session(userHD);
    if (!s) return ERR_HANDLE;
    pthread_mutex_lock(&lock);
    int ret = copy_out(users[s->user].userData ? users[s->user].userData : "", buf, bufLen, dataLen);
    pthread_mutex_unlock(&lock);
    return ret;
}

int NP_NET_SetUserData(int userHD, const char *data, int dataLen)
{
    Session *s = session(userHD);
    if (!s) return ERR_HANDLE;
    if (!data || dataLen < 0) return ERR_PARAM;
    pthread_mutex_lock(&lock);
    free(users[s->user].userData);
    users[s->user].userData = strdup(data);
    pthread_mutex_unlock(&lock);
    return 0;
}

int NP_NET_SubscribeEvent(int userHD, EventFn fn, int userParam)
{
    Session *s = session(userHD);
    if (!s) return ERR_HANDLE;
    s->onEvent = fn; s->eventParam = userParam;
    return 0;
}

int NP_NET_CancelEventSubscription(int userHD)
{
    Session *s = session(userHD);
    if (!s) return ERR_HANDLE;
    s->onEvent = NULL;
    return 0;
}

static int listed(const char *list, const char *name)
{
    if (!*list || !*name) return !*list;
    size_t len = strlen(name);
    for (const char *p = strstr(list, name); p; p = strstr(p + 1, name))
        if ((p == list || p[-1] == ',') && (p[len] == 0 || p[len] == ',')) return 1;
    return 0;
}

/* Logs: the info the client inserts (a JSON object) is kept with its type and the server's time; a
 * query gives back those of its type whose server time lies in the query's beginTime..endTime (JSON
 * too), written by its userName, from its client and of one of its types (comma-separated "type"
 * values; none or -1 for all) when it names them, from startPos, at most count, each with its
 * "serverTime" put first;
 * isEnd tells whether none are left after them. */
int NP_NET_InsertLog(int userHD, int logType, const char *info)
{
    if (!session(userHD)) return ERR_HANDLE;
    if (!info || !*info) return ERR_PARAM;
    pthread_mutex_lock(&lock);
    int full = logCount >= MAX * 4;
    if (!full) logs[logCount++] = (LogEntry){logType, (long long)time(NULL), strdup(info)};
    pthread_mutex_unlock(&lock);
    return full ? ERR_TOO_MANY : 0;
}

int NP_NET_QueryLog(int userHD, int logType, int *isEnd, const char *queryInfo, QueryLogFn fn, int userParam)
{
    char begin[64] = "", end[64] = "", user[64] = "", client[64] = "", types[1024] = "", text[32];
    *isEnd = 1;
    if (!session(userHD)) return ERR_HANDLE;
    json_value(queryInfo, "beginTime", begin, sizeof begin); json_value(queryInfo, "endTime", end, sizeof end);
    json_value(queryInfo, "userName", user, sizeof user); json_value(queryInfo, "types", types, sizeof types);
    json_value(queryInfo, "client", client, sizeof client);
    if (!strcmp(types, "-1")) types[0] = 0;
    int start = json_value(queryInfo, "startPos", text, sizeof text) ? atoi(text) : 0;
    int count = json_value(queryInfo, "count", text, sizeof text) ? atoi(text) : MAX * 4;
    pthread_mutex_lock(&lock);
    int n = 0, skipped = 0; char *found[MAX * 4];
    long long from = text_time(begin), to = text_time(end);
    for (int i = 0; i < logCount; i++) {
        LogEntry *l = &logs[i]; char by[64] = "", from_client[64] = "", type[32] = "";
        json_value(l->info, "userName", by, sizeof by); json_value(l->info, "type", type, sizeof type);
        json_value(l->info, "client", from_client, sizeof from_client);
        if (l->type != logType || !within(l->at, from, to) || (*user && strcmp(by, user))
            || (*client && strcmp(from_client, client))
            || !listed(types, type) || skipped++ < start) continue;
        if (n == count) { *isEnd = 0; break; }
        time_t at = (time_t)l->at; struct tm tm; char when[32];
        localtime_r(&at, &tm); strftime(when, sizeof when, "%Y-%m-%d %H:%M:%S", &tm);
        char first[64]; size_t size = strlen(l->info) + sizeof first;
        snprintf(first, sizeof first, "\"serverTime\":\"%s\"", when);
        json_with(found[n] = malloc(size), size, first, l->info);
        n++;
    }
    pthread_mutex_unlock(&lock);
    for (int i = 0; i < n; i++) { if (fn) fn(logType, found[i], userParam); free(found[i]); }
    return 0;
}

/* Frame tags: added tags get an id and their creator, and can be modified and deleted by id; a query
 * (JSON condition) matches the channel and tag names it lists (comma-separated, none for all), its
 * tagType (-1 for all), its level (1-5; 0 or -1 for all), its createUser and the tag time and create time
 * ranges it names (begin/endTagTime, begin/endCreateTime). */
int NP_NET_AddTag(int userHD, const char *tagName, const char *tagTime, const char *channelName, const char *description, int tagType, int level)
{
    Session *s = session(userHD);
    if (!s) return ERR_HANDLE;
    if (!tagName || !*tagName || !object(channelName)) return tagName && *tagName ? ERR_OBJECT : ERR_PARAM;
    char created[32]; now_text(created, sizeof created, 0);
    pthread_mutex_lock(&lock);
    int full = tagCount >= MAX * 4;
    if (!full) tags[tagCount++] = (Tag){++lastTagId, tagType, level, dup_text(tagName), dup_text(tagTime), dup_text(channelName),
                                        dup_text(description), dup_text(users[s->user].name), dup_text(created)};
    pthread_mutex_unlock(&lock);
    return full ? ERR_TOO_MANY : 0;
}

int NP_NET_QueryTag(int userHD, const char *condition, int *recordCountOut, int *isEnd, QueryTagFn fn, int userParam)
{
    char channels[1024] = "", names[1024] = "", user[64] = "", range[4][64] = {"", "", "", ""}, text[32];
    *recordCountOut = 0; *isEnd = 0;
    if (!session(userHD)) return ERR_HANDLE;
    json_value(condition, "channelNames", channels, sizeof channels); json_value(condition, "tagNames", names, sizeof names);
    json_value(condition, "createUser", user, sizeof user);
    json_value(condition, "beginTagTime", range[0], 64); json_value(condition, "endTagTime", range[1], 64);
    json_value(condition, "beginCreateTime", range[2], 64); json_value(condition, "endCreateTime", range[3], 64);
    int type = json_value(condition, "tagType", text, sizeof text) ? atoi(text) : -1;
    int level = json_value(condition, "level", text, sizeof text) ? atoi(text) : 0;
    long long tagFrom = text_time(range[0]), tagTo = text_time(range[1]), createdFrom = text_time(range[2]), createdTo = text_time(range[3]);
    pthread_mutex_lock(&lock);
    int n = 0; char *found[MAX * 4];
    for (int i = 0; i < tagCount; i++) {
        Tag *t = &tags[i];
        if (!listed(channels, t->channel) || !listed(names, t->name) || (type != -1 && type != t->type)
            || (level > 0 && level != t->level) || (*user && strcmp(user, t->user))
            || !within(text_time(t->time), tagFrom, tagTo) || !within(text_time(t->created), createdFrom, createdTo)) continue;
        size_t size = 256 + strlen(t->name) + strlen(t->time) + strlen(t->channel) + strlen(t->description) + 2 * strlen(t->user);
        found[n] = malloc(size);
        snprintf(found[n++], size, "{\"id\":%d,\"tagName\":\"%s\",\"tagTime\":\"%s\",\"channelName\":\"%s\",\"description\":\"%s\",\"tagType\":%d,"
                 "\"level\":%d,\"createUser\":\"%s\",\"createTime\":\"%s\",\"modifyUser\":\"%s\",\"modifyTime\":\"%s\"}",
                 t->id, t->name, t->time, t->channel, t->description, t->type, t->level, t->user, t->created, t->user, t->created);
    }
    pthread_mutex_unlock(&lock);
    *recordCountOut = n;
    for (int i = 0; i < n; i++) { if (fn) fn(found[i], userParam); free(found[i]); }
    return 0;
}

static Tag *tag(long long id)
{
    for (int i = 0; i < tagCount; i++)
        if (tags[i].id == id) return &tags[i];
    return NULL;
}

int NP_NET_ModifyTag(int userHD, long long tagId, const char *tagName, const char *description, int level)
{
    if (!session(userHD)) return ERR_HANDLE;
    pthread_mutex_lock(&lock);
    Tag *t = tag(tagId);
    if (t) {
        free(t->name); free(t->description);
        t->name = dup_text(tagName); t->description = dup_text(description); t->level = level;
    }
    pthread_mutex_unlock(&lock);
    return t ? 0 : ERR_NOT_EXIST;
}

int NP_NET_DeleteTags(int userHD, const long long *tagIds, int count)
{
    if (!session(userHD)) return ERR_HANDLE;
    if (!tagIds || count < 0) return ERR_PARAM;
    pthread_mutex_lock(&lock);
    int missing = 0;
    for (int i = 0; i < count; i++) {
        Tag *t = tag(tagIds[i]);
        if (!t) { missing++; continue; }
        char *texts[] = {t->name, t->time, t->channel, t->description, t->user, t->created};
        for (int j = 0; j < 6; j++) free(texts[j]);
        *t = tags[--tagCount];
    }
    pthread_mutex_unlock(&lock);
    return missing ? ERR_NOT_EXIST : 0;
}

int NP_NET_GetTagNames(int userHD, int *nameCount, TagNamesFn fn, int userParam)
{
    *nameCount = 0;
    if (!session(userHD)) return ERR_HANDLE;
    pthread_mutex_lock(&lock);
    int n = 0; char *found[MAX * 4];
    for (int i = 0; i < tagCount; i++) {
        int seen = 0;
        for (int j = 0; j < n; j++) seen |= !strcmp(found[j], tags[i].name);
        if (!seen) found[n++] = strdup(tags[i].name);
    }
    pthread_mutex_unlock(&lock);
    *nameCount = n;
    for (int i = 0; i < n; i++) { if (fn) fn(found[i], userParam); free(found[i]); }
    return 0;
}

/* For the tests: the platform raises an event on an object; each subscribed session's callback gets
 * it on the platform's own thread, with the object's info, the server that reports it and the event's
 * message. Returns how many sessions got it, or the error. */
typedef struct { int type, status; const char *name, *msg; } Raised;

static void *raise_thread(void *arg)
{
    Raised *r = arg; Object *o = object(r->name); char when[32], first[512], info[2048];
    now_text(when, sizeof when, 0);
    snprintf(first, sizeof first, "\"server\":\"%s\",\"msg\":\"%s\"", address, r->msg ? r->msg : "");
    json_with(info, sizeof info, first, o->info);
    intptr_t delivered = 0;
    for (int i = 0; i < MAX; i++)
        if (sessions[i].used && sessions[i].onEvent) { sessions[i].onEvent(sessions[i].eventParam, i + 1, when, o->name, info, r->type, r->status); delivered++; }
    return (void *)delivered;
}

int NP_STANDIN_RaiseEvent(const char *objName, int eventType, int status, const char *msg)
{
    if (!object(objName)) return ERR_OBJECT;
    Raised r = {eventType, status, objName, msg}; pthread_t t; void *delivered;
    pthread_create(&t, NULL, raise_thread, &r);
    pthread_join(t, &delivered);
    return (int)(intptr_t)delivered;
}

/* For the tests: how many PTZ commands a camera took, and the last command with its parameter. */
int NP_STANDIN_LastPtz(const char *avPath, int *cmd, int *param)
{
    Object *o = object(avPath);
    if (!o) return ERR_OBJECT;
    pthread_mutex_lock(&lock);
    *cmd = o->lastCmd; *param = o->lastParam;
    int n = o->ptzCount;
    pthread_mutex_unlock(&lock);
    return n;
}
