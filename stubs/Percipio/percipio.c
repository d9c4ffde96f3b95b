/* Stand-in for Percipio's PercipioPackageMeasure-Singlemt.dll (the 3-D package-measuring SDK): the TY* calls that 004 and 009 import.
   It keeps the properties written to it, answers reads from them, and measures the box set by StandInSetBox:
   after TYAppStart each TYAppCalcOnce makes one frame on the device thread, which hands the data callback a package block. */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>

typedef void (*TYCallback)(void *head, void *data, void *user);

#pragma pack(push, 1)
typedef struct { int32_t timestamp; int16_t err; int16_t dataType; int32_t rsvd[6]; } BlockHeader;
typedef struct {
    BlockHeader blk;
    int32_t type;
    float distanceLeft, distanceTop, distanceRight, distanceBottom;
    float sizeX, sizeY, sizeZ;
    float pixelPoints[8], pixelPointsRGB[8];
} PackageInfo;
typedef struct { int32_t error_id, action_id, target_id, uid, length; } XData;
#pragma pack(pop)

enum { BLOCK_PM = 4, CMD_RESET_BG_IMAGE = 0x30040001, PROP_NUM_BG_IMAGE = 0x30040102, ERR_STATE = -2, ERR_PARAM = -3 };

/* Properties held as one byte on the device (the callers pass 4 as the length of a 1-byte C# bool). */
static const int32_t boolProps[] = {
    0x40010101, 0x40010102, 0x40010103, 0x40010104, 0x20010108, 0x2001010B, 0x20010145, 0x20010158, 0x2001015A,
    0x30000101, 0x30000102, 0x30001030, 0x30001031, 0x30040117, 0x30040118, 0x3004011A, 0x3004011B, 0x3004011E,
    0x30040121, 0x30040123, 0x30040131, 0x30040200, 0x30040202 };

#define MAX_PROPS 256
#define MAX_LEN 64
static struct { int32_t id; int len; unsigned char val[MAX_LEN]; } props[MAX_PROPS];
static int propCount;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t wake = PTHREAD_COND_INITIALIZER;
static pthread_t worker;
static int inited, running, pendingFrames, bgNeeded, eventUid, frameNo;
static TYCallback dataCb, eventCb;
static void *dataUser, *eventUser;
static float box[7]; /* sizeX, sizeY, sizeZ, distanceLeft, distanceTop, distanceRight, distanceBottom */
static int lastStatus;
static char lastMsg[256];

static int fail(int status, const char *msg)
{
    lastStatus = status;
    snprintf(lastMsg, sizeof lastMsg, "%s", msg);
    return status;
}

static int propSize(int32_t id, int len)
{
    for (size_t i = 0; i < sizeof boolProps / sizeof boolProps[0]; i++)
        if (boolProps[i] == id) return 1;
    return len;
}

static int findProp(int32_t id)
{
    for (int i = 0; i < propCount; i++)
        if (props[i].id == id) return i;
    return -1;
}

/* The stand-in's own call: the box on the table, its size (mm) and its distances to the left/top/right/bottom edges of the area (negative = outside). */
void StandInSetBox(float sizeX, float sizeY, float sizeZ, float left, float top, float right, float bottom)
{
    pthread_mutex_lock(&lock);
    float b[7] = { sizeX, sizeY, sizeZ, left, top, right, bottom };
    memcpy(box, b, sizeof box);
    pthread_mutex_unlock(&lock);
}

static void sendEvent(int32_t target, int32_t value)
{
    XData x = { 0, 1, target, ++eventUid, sizeof value };
    if (eventCb) eventCb(&x, &value, eventUser);
}

static void *deviceThread(void *arg)
{
    (void)arg;
    pthread_mutex_lock(&lock);
    while (running) {
        if (pendingFrames == 0) { pthread_cond_wait(&wake, &lock); continue; }
        pendingFrames--;
        pthread_mutex_unlock(&lock);
        usleep(30000); /* one frame */
        pthread_mutex_lock(&lock);
        if (bgNeeded > 0) { /* the frame is taken as a background image */
            int left = --bgNeeded;
            pthread_mutex_unlock(&lock);
            sendEvent(CMD_RESET_BG_IMAGE, left);
            pthread_mutex_lock(&lock);
            continue;
        }
        PackageInfo p;
        memset(&p, 0, sizeof p);
        p.blk.timestamp = ++frameNo;
        p.blk.dataType = BLOCK_PM;
        p.sizeX = box[0]; p.sizeY = box[1]; p.sizeZ = box[2];
        p.distanceLeft = box[3]; p.distanceTop = box[4]; p.distanceRight = box[5]; p.distanceBottom = box[6];
        /* corners of the box's top face, one pixel per mm from the area's top-left corner */
        float x0 = box[3], y0 = box[4], x1 = x0 + box[0], y1 = y0 + box[1];
        float pts[8] = { x0, y0, x1, y0, x1, y1, x0, y1 };
        memcpy(p.pixelPoints, pts, sizeof pts);
        memcpy(p.pixelPointsRGB, pts, sizeof pts);
        TYCallback cb = dataCb;
        void *user = dataUser;
        pthread_mutex_unlock(&lock);
        if (cb) cb(&p, (char *)&p + sizeof p.blk, user);
        pthread_mutex_lock(&lock);
    }
    pthread_mutex_unlock(&lock);
    return NULL;
}

int TYAppInit(int argc, char **argv)
{
    (void)argc; (void)argv;
    inited = 1;
    return 0;
}

int TYAppSetDataCallback(TYCallback cb, void *user) { dataCb = cb; dataUser = user; return 0; }
int TYAppSetEventCallback(TYCallback cb, void *user) { eventCb = cb; eventUser = user; return 0; }

int TYAppStart(void)
{
    if (!inited) return fail(ERR_STATE, "TYAppInit not called");
    pthread_mutex_lock(&lock);
    int start = !running;
    running = 1;
    pendingFrames = 0;
    pthread_mutex_unlock(&lock);
    if (start && pthread_create(&worker, NULL, deviceThread, NULL) != 0) { running = 0; return fail(ERR_STATE, "cannot start"); }
    return 0;
}

int TYAppStop(void)
{
    pthread_mutex_lock(&lock);
    int wasRunning = running;
    running = 0;
    pthread_cond_signal(&wake);
    pthread_mutex_unlock(&lock);
    if (wasRunning && !pthread_equal(pthread_self(), worker)) pthread_join(worker, NULL);
    return 0;
}

int TYAppDeinit(void)
{
    TYAppStop();
    inited = 0;
    dataCb = NULL; eventCb = NULL;
    return 0;
}

int TYAppCalcOnce(void)
{
    pthread_mutex_lock(&lock);
    int ok = running;
    if (ok) { pendingFrames++; pthread_cond_signal(&wake); }
    pthread_mutex_unlock(&lock);
    return ok ? 0 : fail(ERR_STATE, "not started");
}

int TYAppWriteCmd(int cmd)
{
    if (cmd != CMD_RESET_BG_IMAGE) return fail(ERR_PARAM, "unknown command");
    pthread_mutex_lock(&lock);
    int i = findProp(PROP_NUM_BG_IMAGE), need = 1;
    if (i >= 0) memcpy(&need, props[i].val, sizeof need);
    bgNeeded = need > 0 ? need : 1;
    pthread_mutex_unlock(&lock);
    sendEvent(CMD_RESET_BG_IMAGE, bgNeeded);
    return 0;
}

int TYAppWriteProperty(int id, const void *buf, int len)
{
    if (!buf || len <= 0 || len > MAX_LEN) return fail(ERR_PARAM, "bad property buffer");
    pthread_mutex_lock(&lock);
    int i = findProp(id);
    if (i < 0 && propCount == MAX_PROPS) { pthread_mutex_unlock(&lock); return fail(ERR_PARAM, "too many properties"); }
    if (i < 0) { i = propCount++; props[i].id = id; }
    props[i].len = propSize(id, len);
    memcpy(props[i].val, buf, props[i].len);
    pthread_mutex_unlock(&lock);
    return 0;
}

/* A property never written reads as zero, as on a device fresh from reset. */
int TYAppReadProperty(int id, void *buf, int len, int *filled)
{
    if (!buf || len <= 0) return fail(ERR_PARAM, "bad property buffer");
    int n = propSize(id, len);
    if (n > len) n = len;
    memset(buf, 0, n);
    pthread_mutex_lock(&lock);
    int i = findProp(id);
    if (i >= 0) memcpy(buf, props[i].val, props[i].len < n ? props[i].len : n);
    pthread_mutex_unlock(&lock);
    if (filled) *filled = n;
    return 0;
}

void TYAppLastError(int *status, char *msg, int size)
{
    if (status) *status = lastStatus;
    if (msg && size > 0) snprintf(msg, size, "%s", lastMsg);
}
