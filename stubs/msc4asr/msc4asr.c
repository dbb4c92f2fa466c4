/*
 * Stand-in for the native recognition engine dll\msc4asr.dll that iFlyDotNet.iFlyISR calls,
 * and for Win32Project2.dll!speech_to_text that DazzleUI2.Demo's LYZXPage calls (one WAV file in, its
 * text out). Not the real engine: it exports the QISR calls the wrapper makes, with the same
 * signatures, and hands the recognition on to pocketsphinx (Debian's libpocketsphinx with the
 * pocketsphinx-en-us model, 16 kHz 16-bit mono PCM). The endpoint state comes from
 * pocketsphinx's in-speech flag; the result is the text pocketsphinx recognises from the
 * audio written to the session. One engine, one open session at a time.
 *
 * Build: gcc -shared -fPIC -DMODELDIR="\"$(pkg-config --variable=modeldir pocketsphinx)\"" \
 *        -o libmsc4asr.so msc4asr.c $(pkg-config --cflags --libs pocketsphinx)
 */
#include <stdio.h>
#include <string.h>
#include <pocketsphinx.h>

/* engine codes, as iFlyDotNet's ErrorCode, EpStatus and RecogStatus name them */
#define MSP_SUCCESS 0
#define MSP_ERROR_GENERAL 10100
#define MSP_ERROR_INVALID_PARA 10106
#define MSP_ERROR_INVALID_HANDLE 10108
#define MSP_ERROR_NOT_INIT 10111

#define ISR_AUDIO_SAMPLE_CONTINUE 2
#define ISR_AUDIO_SAMPLE_LAST 4
#define ISR_EP_LOOKING_FOR_SPEECH 0
#define ISR_EP_IN_SPEECH 1
#define ISR_EP_AFTER_SPEECH 3
#define ISR_REC_STATUS_SUCCESS 0
#define ISR_REC_STATUS_INCOMPLETE 2
#define ISR_REC_STATUS_SPEECH_COMPLETE 5

static cmd_ln_t *config;
static ps_decoder_t *ps;
static int session_no;
static char session_id[32];
static int in_session, had_speech, audio_done, result_taken;
static unsigned char odd_byte;
static int has_odd_byte;
static char result[4096];

static int known_session(const char *id)
{
    return in_session && id != NULL && strcmp(id, session_id) == 0;
}

int QISRInit(const char *configs)
{
    if (ps != NULL)
        return MSP_SUCCESS;
    config = cmd_ln_init(NULL, ps_args(), TRUE,
                         "-hmm", MODELDIR "/en-us/en-us",
                         "-lm", MODELDIR "/en-us/en-us.lm.bin",
                         "-dict", MODELDIR "/en-us/cmudict-en-us.dict",
                         "-logfn", "/dev/null",
                         NULL);
    if (config == NULL)
        return MSP_ERROR_GENERAL;
    ps = ps_init(config);
    if (ps == NULL)
    {
        cmd_ln_free_r(config);
        config = NULL;
        return MSP_ERROR_GENERAL;
    }
    return MSP_SUCCESS;
}

const char *QISRSessionBegin(const char *grammarList, const char *params, int *errorCode)
{
    if (ps == NULL)
    {
        *errorCode = MSP_ERROR_NOT_INIT;
        return NULL;
    }
    if (in_session)
        ps_end_utt(ps);
    if (ps_start_utt(ps) < 0)
    {
        *errorCode = MSP_ERROR_GENERAL;
        return NULL;
    }
    snprintf(session_id, sizeof session_id, "stub-session-%d", ++session_no);
    in_session = 1;
    had_speech = audio_done = result_taken = has_odd_byte = 0;
    result[0] = '\0';
    *errorCode = MSP_SUCCESS;
    return session_id;
}

static void process(const unsigned char *data, unsigned int len)
{
    short samples[8192];
    size_t n = 0;
    if (has_odd_byte && len > 0)
    {
        unsigned char pair[2] = { odd_byte, data[0] };
        memcpy(samples, pair, 2);
        ps_process_raw(ps, samples, 1, FALSE, FALSE);
        data++;
        len--;
        has_odd_byte = 0;
    }
    while (len >= 2)
    {
        n = len / 2 < 8192 ? len / 2 : 8192;
        memcpy(samples, data, n * 2);
        ps_process_raw(ps, samples, n, FALSE, FALSE);
        data += n * 2;
        len -= n * 2;
    }
    if (len == 1)
    {
        odd_byte = data[0];
        has_odd_byte = 1;
    }
}

int QISRAudioWrite(const char *sessionID, const void *waveData, unsigned int waveLen,
                   int audioStatus, int *epStatus, int *recogStatus)
{
    if (ps == NULL)
        return MSP_ERROR_NOT_INIT;
    if (!known_session(sessionID) || audio_done)
        return MSP_ERROR_INVALID_HANDLE;
    if (waveLen > 0 && waveData == NULL)
        return MSP_ERROR_INVALID_PARA;
    if (waveLen > 0)
        process((const unsigned char *)waveData, waveLen);

    if (ps_get_in_speech(ps))
        had_speech = 1;
    *epStatus = ps_get_in_speech(ps) ? ISR_EP_IN_SPEECH
              : had_speech ? ISR_EP_AFTER_SPEECH : ISR_EP_LOOKING_FOR_SPEECH;
    *recogStatus = ISR_REC_STATUS_INCOMPLETE;

    if (audioStatus == ISR_AUDIO_SAMPLE_LAST)
    {
        const char *hyp;
        int score;
        ps_end_utt(ps);
        hyp = ps_get_hyp(ps, &score);
        snprintf(result, sizeof result, "%s", hyp != NULL ? hyp : "");
        audio_done = 1;
        *recogStatus = ISR_REC_STATUS_SUCCESS;
    }
    return MSP_SUCCESS;
}

const char *QISRGetResult(const char *sessionID, int *rsltStatus, int waitTime, int *errorCode)
{
    if (ps == NULL || !known_session(sessionID))
    {
        *errorCode = ps == NULL ? MSP_ERROR_NOT_INIT : MSP_ERROR_INVALID_HANDLE;
        return NULL;
    }
    *errorCode = MSP_SUCCESS;
    if (!audio_done)
    {
        *rsltStatus = ISR_REC_STATUS_INCOMPLETE;
        return NULL;
    }
    *rsltStatus = ISR_REC_STATUS_SPEECH_COMPLETE;
    if (result_taken || result[0] == '\0')
        return NULL;
    result_taken = 1;
    return result;
}

int QISRSessionEnd(const char *sessionID, const char *hints)
{
    if (ps == NULL)
        return MSP_ERROR_NOT_INIT;
    if (!known_session(sessionID))
        return MSP_ERROR_INVALID_HANDLE;
    if (!audio_done)
        ps_end_utt(ps);
    in_session = 0;
    return MSP_SUCCESS;
}

int QISRFini(void)
{
    if (ps == NULL)
        return MSP_ERROR_NOT_INIT;
    ps_free(ps);
    cmd_ln_free_r(config);
    ps = NULL;
    config = NULL;
    in_session = 0;
    return MSP_SUCCESS;
}

/* Recognises a 16 kHz 16-bit mono WAV file in one session: begins it with the session
 * parameters (the login parameters are the engine's configs), writes the file's data chunk,
 * ends it and returns the text; "" when the engine, the file or the session fails. */
const char *speech_to_text(const char *login_params, const char *session_begin_params, const char *filePath)
{
    static char text[4096];
    unsigned char buf[8192], hdr[12];
    unsigned int size = 0;
    int err = 0, ep, rec, status;
    const char *sid, *r;
    FILE *f;
    text[0] = '\0';
    if (QISRInit(login_params) != MSP_SUCCESS || (f = fopen(filePath, "rb")) == NULL)
        return text;
    if (fread(hdr, 1, 12, f) == 12 && memcmp(hdr, "RIFF", 4) == 0 && memcmp(hdr + 8, "WAVE", 4) == 0)
    {
        /* chunks: 4-byte id and little-endian size, until "data" */
        while (fread(hdr, 1, 8, f) == 8)
        {
            size = hdr[4] | hdr[5] << 8 | hdr[6] << 16 | (unsigned int)hdr[7] << 24;
            if (memcmp(hdr, "data", 4) == 0)
                break;
            fseek(f, size + (size & 1), SEEK_CUR);
            size = 0;
        }
    }
    sid = size > 0 ? QISRSessionBegin(NULL, session_begin_params, &err) : NULL;
    if (sid != NULL)
    {
        size_t n;
        do
        {
            n = fread(buf, 1, size < sizeof buf ? size : sizeof buf, f);
            size -= n;
            status = n == 0 || size == 0 ? ISR_AUDIO_SAMPLE_LAST : ISR_AUDIO_SAMPLE_CONTINUE;
            if (QISRAudioWrite(sid, buf, n, status, &ep, &rec) != MSP_SUCCESS)
                break;
        } while (status != ISR_AUDIO_SAMPLE_LAST);
        r = QISRGetResult(sid, &rec, 0, &err);
        snprintf(text, sizeof text, "%s", r != NULL ? r : "");
        QISRSessionEnd(sid, NULL);
    }
    fclose(f);
    return text;
}
