/* Stand-in for dsound.dll: a device whose buffers keep the bytes written into them; nothing is
   played. With HOST_SOUND set, one line per Play and per Stop with the buffer's byte count. */
#include "host.h"

typedef struct { unk u; DWORD size; unsigned char data[]; } buf;
typedef struct { DWORD dwSize, dwFlags, dwBufferBytes, dwReserved; void *lpwfxFormat; } desc;

static HRESULT b_lock(buf *b, DWORD off, DWORD n, void **p1, DWORD *n1, void **p2, DWORD *n2, DWORD flags)
{
    *p1 = b->data + off;
    *n1 = n;
    *p2 = NULL;
    *n2 = 0;
    return S_OK;
}

static HRESULT b_unlock(buf *b, void *p1, DWORD n1, void *p2, DWORD n2) { return S_OK; }

static HRESULT b_play(buf *b, DWORD res, DWORD prio, DWORD flags)
{
    LOG("HOST_SOUND", "sound: play %u bytes%s\n", (unsigned)b->size, flags & 1 ? " loop" : "");
    return S_OK;
}

static HRESULT b_stop(buf *b)
{
    LOG("HOST_SOUND", "sound: stop %u bytes\n", (unsigned)b->size);
    return S_OK;
}

static HRESULT b_setpos(buf *b, DWORD pos) { return S_OK; }

/* IDirectSoundBuffer: Release 2, Lock 11, Play 12, SetCurrentPosition 13, Stop 18, Unlock 19 */
static void *b_vt[20] = { [2] = unk_release, [11] = b_lock, [12] = b_play, [13] = b_setpos, [18] = b_stop, [19] = b_unlock };

static HRESULT d_create(unk *d, const desc *ds, buf **out, void *outer)
{
    buf *b = com_new(b_vt, sizeof(buf) + ds->dwBufferBytes);
    b->size = ds->dwBufferBytes;
    *out = b;
    return S_OK;
}

static HRESULT d_level(unk *d, void *hwnd, DWORD level) { return S_OK; }

/* IDirectSound8: Release 2, CreateSoundBuffer 3, SetCooperativeLevel 6 */
static void *d_vt[7] = { [2] = unk_release, [3] = d_create, [6] = d_level };

HRESULT DirectSoundCreate8(const void *guid, unk **out, void *outer)
{
    *out = com_new(d_vt, sizeof(unk));
    return S_OK;
}
