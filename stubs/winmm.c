/* Stand-in for winmm.dll: the millisecond timer on the system's monotonic clock, and mmio that
   reads RIFF files for real (an HMMIO is the C FILE*; chunks found by id, sizes and offsets as the
   file gives them). Only what the program calls. */
#include "host.h"
#include <time.h>

typedef struct { DWORD ckid, cksize, fccType, dwDataOffset, dwFlags; } MMCKINFO;
#define NOTFOUND 265u /* MMIOERR_CHUNKNOTFOUND */

DWORD timeGetTime(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return (DWORD)t.tv_sec * 1000u + (DWORD)(t.tv_nsec / 1000000);
}

DWORD timeBeginPeriod(DWORD ms) { return 0; }

FILE *mmioOpenA(const char *name, void *info, DWORD flags) { return fopen(name, "rb"); }

DWORD mmioClose(FILE *f, DWORD flags)
{
    if (!f) return 5; /* MMSYSERR_INVALHANDLE */
    fclose(f);
    return 0;
}

int32_t mmioRead(FILE *f, char *p, int32_t n) { return (int32_t)fread(p, 1, n, f); }

int32_t mmioSeek(FILE *f, int32_t off, int origin) { return fseek(f, off, origin) ? -1 : (int32_t)ftell(f); }

/* the next chunk (flags 0) or the next one whose ckid matches (MMIO_FINDCHUNK 0x10), inside parent */
DWORD mmioDescend(FILE *f, MMCKINFO *ck, const MMCKINFO *parent, DWORD flags)
{
    long end = parent ? (long)parent->dwDataOffset + parent->cksize : 0x7fffffff;
    DWORD h[2];
    for (;;) {
        if (ftell(f) + 8 > end || fread(h, 4, 2, f) != 2) return NOTFOUND;
        if (!(flags & 0x10) || h[0] == ck->ckid) break;
        if (fseek(f, h[1] + (h[1] & 1), SEEK_CUR)) return NOTFOUND;
    }
    ck->ckid = h[0];
    ck->cksize = h[1];
    ck->dwFlags = 0;
    ck->dwDataOffset = ftell(f);
    /* 'RIFF' and 'LIST' hold their form type first */
    if ((h[0] == 0x46464952u || h[0] == 0x5453494cu) && fread(&ck->fccType, 4, 1, f) != 1) return NOTFOUND;
    return 0;
}

DWORD mmioAscend(FILE *f, MMCKINFO *ck, DWORD flags)
{
    return fseek(f, ck->dwDataOffset + ck->cksize + (ck->cksize & 1), SEEK_SET) ? 264u : 0; /* MMIOERR_CANNOTSEEK */
}
