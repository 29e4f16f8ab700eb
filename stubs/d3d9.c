/* Stand-in for d3d9.dll: Direct3DCreate9 and a device that draws nothing. Every method answers S_OK;
   the device keeps its world matrix and stage-0 texture; with HOST_DRAW set a draw prints a line. */
#include "host.h"

typedef struct { unk u; float world[16]; void *tex; } dev9;
const char *tx_name(void *tex);                       /* d3dx9.c */

static HRESULT ok(void) { return S_OK; }

/* the world translation of the last SetTransform(D3DTS_WORLD), for the draw lines of d3dx9.c */
const float *dv_pos(void *d) { return ((dev9 *)d)->world + 12; }

static HRESULT dv_settf(dev9 *d, DWORD st, const float *m)
{
    if (st == 256) memcpy(d->world, m, 64);
    return S_OK;
}

static HRESULT dv_settex(dev9 *d, DWORD st, void *t)
{
    if (!st) d->tex = t;
    return S_OK;
}

static HRESULT dv_drawup(dev9 *d, int type, int n, const void *v, int stride)
{
    LOG("HOST_DRAW", "draw quad %s at %.2f %.2f %.2f colour %08x\n", tx_name(d->tex), d->world[12], d->world[13], d->world[14],
        (unsigned)*(const uint32_t *)((const char *)v + 12)); /* TLVERTEX: the first vertex's colour */
    return S_OK;
}

static void *dvt[119] = { [2] = unk_release, [44] = dv_settf, [65] = dv_settex, [83] = dv_drawup };

static HRESULT d9_create(unk *self, int ad, int type, void *wnd, DWORD fl, void *pp, void **out)
{
    *out = com_new(dvt, sizeof(dev9));
    return S_OK;
}

static void *d9t[17] = { [2] = unk_release, [16] = d9_create };

void *Direct3DCreate9(uint32_t sdk)
{
    for (int i = 0; i < 119; i++)
        if (!dvt[i]) dvt[i] = ok;
    for (int i = 0; i < 17; i++)
        if (!d9t[i]) d9t[i] = ok;
    return com_new(d9t, sizeof(unk));
}
