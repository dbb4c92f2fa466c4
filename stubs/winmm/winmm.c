/*
 * Stand-in for the microphone behind NAudio's WaveIn (winmm.dll). Not the real driver: one
 * capture device with a name; open, prepare, add buffer, start, stop, reset, unprepare and
 * close succeed, and it delivers no audio (NAudio's window callback can't be reached from
 * native code).
 *
 * Build: gcc -shared -fPIC -o libwinmm.so winmm.c
 */
#include <stdint.h>
#include <string.h>

#define MMSYSERR_NOERROR 0
#define MMSYSERR_BADDEVICEID 2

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

int waveInOpen(intptr_t *hWaveIn, intptr_t deviceID, const void *format,
               intptr_t callback, intptr_t instance, int flags)
{
    if (deviceID != 0 && deviceID != -1)
        return MMSYSERR_BADDEVICEID;
    *hWaveIn = 1;
    return MMSYSERR_NOERROR;
}

int waveInPrepareHeader(intptr_t hWaveIn, void *header, int size) { return MMSYSERR_NOERROR; }
int waveInUnprepareHeader(intptr_t hWaveIn, void *header, int size) { return MMSYSERR_NOERROR; }
int waveInAddBuffer(intptr_t hWaveIn, void *header, int size) { return MMSYSERR_NOERROR; }
int waveInStart(intptr_t hWaveIn) { return MMSYSERR_NOERROR; }
int waveInStop(intptr_t hWaveIn) { return MMSYSERR_NOERROR; }
int waveInReset(intptr_t hWaveIn) { return MMSYSERR_NOERROR; }
int waveInClose(intptr_t hWaveIn) { return MMSYSERR_NOERROR; }
