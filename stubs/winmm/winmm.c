/*
 * Stand-in for the microphone behind NAudio's WaveIn (winmm.dll). Not the real driver: one
 * capture device with a name. While recording it fills each buffer added with waveInAddBuffer,
 * in the order added, from the raw 16 kHz 16-bit mono PCM file named by the environment
 * variable STANDIN_MIC_FILE, read in order, then with silence once the file ends (silence
 * throughout when the variable is unset). Each buffer comes back in real time (its length at
 * the opened format's byte rate) the way NAudio's window callback (CALLBACK_WINDOW) takes it:
 * message MM_WIM_DATA posted to the window, wParam the device handle, lParam the WAVEHDR. Under
 * Mono that window is a Mono WinForms handle, so the message is posted with Mono's own
 * System.Windows.Forms.XplatUI.PostMessage through Mono's embedding API (the mono executable
 * exports it), in the application domain that opened the device. waveInStop and waveInReset
 * stop the delivery; waveInReset drops the buffers not yet returned. Each open handle is a
 * device of its own, reading the file from its start.
 *
 * Build: gcc -shared -fPIC -o libwinmm.so winmm.c -lpthread
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <pthread.h>

#define MMSYSERR_NOERROR 0
#define MMSYSERR_BADDEVICEID 2
#define MMSYSERR_NOMEM 7
#define MM_WIM_DATA 0x3C0
#define WHDR_DONE 0x00000001
#define MAX_BUFFERS 64

/* Mono's embedding API, exported by the mono executable */
void *mono_domain_get(void);
void *mono_thread_attach(void *domain);
void *mono_thread_current(void);
void mono_thread_detach(void *thread);
void *mono_image_loaded(const char *name);
void *mono_class_from_name(void *image, const char *name_space, const char *name);
void *mono_class_get_method_from_name(void *klass, const char *name, int param_count);
void *mono_runtime_invoke(void *method, void *obj, void **params, void **exc);

/* WAVEINCAPS with an ANSI name, as Mono marshals NAudio's WaveInCapabilities */
typedef struct
{
    uint16_t wMid;
    uint16_t wPid;
    uint32_t vDriverVersion;
    char szPname[32];
    uint32_t dwFormats;
    uint16_t wChannels;
    uint16_t wReserved1;
} WAVEINCAPS;

#pragma pack(push, 2)
typedef struct
{
    uint16_t wFormatTag;
    uint16_t nChannels;
    uint32_t nSamplesPerSec;
    uint32_t nAvgBytesPerSec;
    uint16_t nBlockAlign;
    uint16_t wBitsPerSample;
    uint16_t cbSize;
} WAVEFORMATEX;
#pragma pack(pop)

typedef struct
{
    char *lpData;
    uint32_t dwBufferLength;
    uint32_t dwBytesRecorded;
    uintptr_t dwUser;
    uint32_t dwFlags;
    uint32_t dwLoops;
    void *lpNext;
    uintptr_t reserved;
} WAVEHDR;

/* one open device; its address is the handle waveInOpen gives */
typedef struct
{
    intptr_t window;
    void *domain;
    uint32_t byteRate;
    FILE *file;
    WAVEHDR *queue[MAX_BUFFERS];
    int count;
    int running;
    int started;
    struct timespec next;
    pthread_t thread;
    pthread_mutex_t lock;
    pthread_cond_t changed;
} Device;

int waveInGetNumDevs(void)
{
    return 1;
}

int waveInGetDevCaps(intptr_t deviceID, WAVEINCAPS *caps, int size)
{
    if (deviceID != 0 && deviceID != -1)
        return MMSYSERR_BADDEVICEID;
    memset(caps, 0, sizeof *caps);
    strcpy(caps->szPname, "Stand-in microphone");
    caps->dwFormats = 0x00000400; /* WAVE_FORMAT_4M16: 44.1 kHz mono 16-bit */
    caps->wChannels = 1;
    return MMSYSERR_NOERROR;
}

int waveInOpen(intptr_t *hWaveIn, intptr_t deviceID, const WAVEFORMATEX *format,
               intptr_t callback, intptr_t instance, int flags)
{
    if (deviceID != 0 && deviceID != -1)
        return MMSYSERR_BADDEVICEID;
    Device *d = calloc(1, sizeof *d);
    if (d == NULL)
        return MMSYSERR_NOMEM;
    d->window = callback;
    d->domain = mono_domain_get();
    d->byteRate = format->nAvgBytesPerSec;
    const char *path = getenv("STANDIN_MIC_FILE");
    if (path != NULL)
        d->file = fopen(path, "rb");
    pthread_mutex_init(&d->lock, NULL);
    pthread_cond_init(&d->changed, NULL);
    *hWaveIn = (intptr_t)d;
    return MMSYSERR_NOERROR;
}

/* Returns the buffers in the order added, each when its length of audio has passed. */
static void *deliver(void *arg)
{
    Device *d = arg;
    void *thread = mono_thread_attach(d->domain);
    void *image = mono_image_loaded("System.Windows.Forms");
    void *xplatui = mono_class_from_name(image, "System.Windows.Forms", "XplatUI");
    void *postMessage = mono_class_get_method_from_name(xplatui, "PostMessage", 4);

    pthread_mutex_lock(&d->lock);
    while (d->running)
    {
        if (d->count == 0)
        {
            pthread_cond_wait(&d->changed, &d->lock);
            continue;
        }
        WAVEHDR *hdr = d->queue[0];
        uint64_t ns = (uint64_t)hdr->dwBufferLength * 1000000000 / d->byteRate;
        struct timespec due = d->next;
        due.tv_sec += (due.tv_nsec + ns) / 1000000000;
        due.tv_nsec = (due.tv_nsec + ns) % 1000000000;
        struct timespec now;
        clock_gettime(CLOCK_REALTIME, &now);
        if (now.tv_sec < due.tv_sec || (now.tv_sec == due.tv_sec && now.tv_nsec < due.tv_nsec))
        {
            pthread_cond_timedwait(&d->changed, &d->lock, &due);
            continue;
        }
        d->next = due;
        d->count--;
        memmove(d->queue, d->queue + 1, d->count * sizeof d->queue[0]);
        size_t n = 0;
        if (d->file != NULL)
            n = fread(hdr->lpData, 1, hdr->dwBufferLength, d->file);
        memset(hdr->lpData + n, 0, hdr->dwBufferLength - n);
        hdr->dwBytesRecorded = hdr->dwBufferLength;
        hdr->dwFlags |= WHDR_DONE;
        pthread_mutex_unlock(&d->lock);

        int msg = MM_WIM_DATA;
        intptr_t wParam = (intptr_t)d;
        intptr_t lParam = (intptr_t)hdr;
        void *args[4] = { &d->window, &msg, &wParam, &lParam };
        mono_runtime_invoke(postMessage, NULL, args, NULL);

        pthread_mutex_lock(&d->lock);
    }
    pthread_mutex_unlock(&d->lock);
    mono_thread_detach(thread);
    return NULL;
}

static void stop(Device *d)
{
    pthread_mutex_lock(&d->lock);
    d->running = 0;
    pthread_cond_signal(&d->changed);
    pthread_mutex_unlock(&d->lock);
    if (d->started)
        pthread_join(d->thread, NULL);
    d->started = 0;
}

int waveInPrepareHeader(intptr_t hWaveIn, void *header, int size) { return MMSYSERR_NOERROR; }
int waveInUnprepareHeader(intptr_t hWaveIn, void *header, int size) { return MMSYSERR_NOERROR; }

int waveInAddBuffer(intptr_t hWaveIn, WAVEHDR *header, int size)
{
    Device *d = (Device *)hWaveIn;
    pthread_mutex_lock(&d->lock);
    header->dwFlags &= ~WHDR_DONE;
    if (d->count < MAX_BUFFERS)
        d->queue[d->count++] = header;
    pthread_cond_signal(&d->changed);
    pthread_mutex_unlock(&d->lock);
    return MMSYSERR_NOERROR;
}

int waveInStart(intptr_t hWaveIn)
{
    Device *d = (Device *)hWaveIn;
    if (d->started)
        return MMSYSERR_NOERROR;
    clock_gettime(CLOCK_REALTIME, &d->next);
    d->running = 1;
    d->started = 1;
    pthread_create(&d->thread, NULL, deliver, d);
    return MMSYSERR_NOERROR;
}

int waveInStop(intptr_t hWaveIn)
{
    stop((Device *)hWaveIn);
    return MMSYSERR_NOERROR;
}

int waveInReset(intptr_t hWaveIn)
{
    Device *d = (Device *)hWaveIn;
    stop(d);
    d->count = 0;
    return MMSYSERR_NOERROR;
}

int waveInClose(intptr_t hWaveIn)
{
    Device *d = (Device *)hWaveIn;
    stop(d);
    if (d->file != NULL)
        fclose(d->file);
    pthread_mutex_destroy(&d->lock);
    pthread_cond_destroy(&d->changed);
    free(d);
    return MMSYSERR_NOERROR;
}
