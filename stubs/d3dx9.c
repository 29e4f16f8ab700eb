/* Stand-in for d3dx9.dll: the D3DX math computes for real; textures are 24-bit .bmp files (their size
   read, their bytes kept for saving); sprite and font draw nothing (HOST_DRAW prints a line); meshes,
   skin info and animation sets come from a small subset of text .x (Frame, FrameTransformMatrix, Mesh
   vertices and faces, MeshMaterialList/Material, SkinWeights, AnimationSet/Animation with matrix
   AnimationKeys), the hierarchy built through the caller's ID3DXAllocateHierarchy. */
#include "host.h"
#include <math.h>

const float *dv_pos(void *dev);                       /* d3d9.c */
typedef HRESULT (*fn)();
#define VT(p, i) ((fn)(*(void ***)(p))[i])

/* ---- math (row vectors, D3DX layout) ---- */
static float *ident(float *o)
{
    memset(o, 0, 64);
    o[0] = o[5] = o[10] = o[15] = 1;
    return o;
}

float *D3DXMatrixMultiply(float *o, const float *a, const float *b)
{
    float t[16];
    for (int i = 0; i < 16; i++)
        t[i] = a[i & ~3] * b[i & 3] + a[(i & ~3) + 1] * b[4 + (i & 3)] + a[(i & ~3) + 2] * b[8 + (i & 3)] + a[(i & ~3) + 3] * b[12 + (i & 3)];
    memcpy(o, t, 64);
    return o;
}

float *D3DXMatrixTranslation(float *o, float x, float y, float z)
{
    ident(o);
    o[12] = x; o[13] = y; o[14] = z;
    return o;
}

float *D3DXMatrixScaling(float *o, float x, float y, float z)
{
    ident(o);
    o[0] = x; o[5] = y; o[10] = z;
    return o;
}

/* rotation about axis k (0 x, 1 y, 2 z): the two other axes i, j turn */
static float *rot(float *o, float a, int i, int j)
{
    ident(o);
    o[i * 5] = o[j * 5] = cosf(a);
    o[i * 4 + j] = sinf(a);
    o[j * 4 + i] = -sinf(a);
    return o;
}

float *D3DXMatrixRotationX(float *o, float a) { return rot(o, a, 1, 2); }
float *D3DXMatrixRotationY(float *o, float a) { return rot(o, a, 2, 0); }
float *D3DXMatrixRotationZ(float *o, float a) { return rot(o, a, 0, 1); }

float *D3DXMatrixRotationYawPitchRoll(float *o, float yaw, float pitch, float roll)
{
    float m[16];
    D3DXMatrixMultiply(o, D3DXMatrixRotationZ(o, roll), D3DXMatrixRotationX(m, pitch));
    return D3DXMatrixMultiply(o, o, D3DXMatrixRotationY(m, yaw));
}

static float dot(const float *a, const float *b) { return a[0] * b[0] + a[1] * b[1] + a[2] * b[2]; }
static void cross(float *o, const float *a, const float *b)
{
    float t[3] = { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
    memcpy(o, t, 12);
}

float *D3DXVec3Normalize(float *o, const float *v)
{
    float l = sqrtf(dot(v, v));
    for (int i = 0; i < 3; i++) o[i] = l ? v[i] / l : 0;
    return o;
}

float *D3DXMatrixLookAtLH(float *o, const float *eye, const float *at, const float *up)
{
    float x[3], y[3], z[3];
    for (int i = 0; i < 3; i++) z[i] = at[i] - eye[i];
    D3DXVec3Normalize(z, z);
    cross(x, up, z);
    D3DXVec3Normalize(x, x);
    cross(y, z, x);
    ident(o);
    for (int i = 0; i < 3; i++) { o[i * 4] = x[i]; o[i * 4 + 1] = y[i]; o[i * 4 + 2] = z[i]; }
    o[12] = -dot(x, eye); o[13] = -dot(y, eye); o[14] = -dot(z, eye);
    return o;
}

float *D3DXMatrixPerspectiveFovLH(float *o, float fovy, float aspect, float zn, float zf)
{
    memset(o, 0, 64);
    o[5] = 1 / tanf(fovy / 2);
    o[0] = o[5] / aspect;
    o[10] = zf / (zf - zn);
    o[11] = 1;
    o[14] = -zn * zf / (zf - zn);
    return o;
}

float *D3DXVec3TransformCoord(float *o, const float *v, const float *m)
{
    float t[4];
    for (int i = 0; i < 4; i++) t[i] = v[0] * m[i] + v[1] * m[4 + i] + v[2] * m[8 + i] + m[12 + i];
    for (int i = 0; i < 3; i++) o[i] = t[i] / t[3];
    return o;
}

/* hit = p0 + u (p1 - p0) + v (p2 - p0) = pos + dist dir */
int D3DXIntersectTri(const float *p0, const float *p1, const float *p2, const float *pos, const float *dir, float *u, float *v, float *dist)
{
    float e1[3], e2[3], s[3], p[3], q[3];
    for (int i = 0; i < 3; i++) { e1[i] = p1[i] - p0[i]; e2[i] = p2[i] - p0[i]; s[i] = pos[i] - p0[i]; }
    cross(p, dir, e2);
    float d = dot(e1, p);
    if (d == 0) return 0;
    float a = dot(s, p) / d;
    cross(q, s, e1);
    float b = dot(dir, q) / d, t = dot(e2, q) / d;
    if (a < 0 || b < 0 || a + b > 1 || t < 0) return 0;
    *u = a; *v = b; *dist = t;
    return 1;
}

HRESULT D3DXComputeBoundingBox(const float *first, DWORD n, DWORD stride, float *mn, float *mx)
{
    memcpy(mn, first, 12);
    memcpy(mx, first, 12);
    for (DWORD k = 1; k < n; k++) {
        const float *p = (const float *)((const char *)first + k * stride);
        for (int i = 0; i < 3; i++) { mn[i] = fminf(mn[i], p[i]); mx[i] = fmaxf(mx[i], p[i]); }
    }
    return S_OK;
}

/* position, normal, point size, diffuse, specular, 2D texture coordinates */
DWORD D3DXGetFVFVertexSize(DWORD fvf)
{
    DWORD p = fvf & 0xe;
    return (p == 2 ? 12 : p == 4 ? 16 : p ? 12 + (p - 4) * 2 : 0) + (fvf & 0x10 ? 12 : 0) + (fvf & 0x20 ? 4 : 0)
           + (fvf & 0x40 ? 4 : 0) + (fvf & 0x80 ? 4 : 0) + ((fvf >> 8) & 15) * 8;
}

/* ---- textures, sprite, font, buffer ---- */
typedef struct { unk u; char *data; long n; char name[64]; } tex;

static char *readall(const char *file, long *n)
{
    FILE *f = fopen(file, "rb");
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    *n = ftell(f);
    rewind(f);
    char *b = malloc(*n + 1);
    b[fread(b, 1, *n, f)] = 0;
    fclose(f);
    return b;
}

static uint32_t tx_rel(tex *t)
{
    if (t->u.refs == 1) free(t->data);
    return unk_release(&t->u);
}

static void *txv[3] = { [2] = tx_rel };

const char *tx_name(void *t) { return t ? ((tex *)t)->name : "nothing"; }

/* info: Width, Height, Depth, MipLevels, Format (R8G8B8), ResourceType (texture), ImageFileFormat (bmp) */
HRESULT D3DXCreateTextureFromFileExA(void *dev, const char *file, DWORD w, DWORD h, DWORD mip, DWORD use, int fmt, int pool,
                                     DWORD filt, DWORD mfilt, DWORD key, int32_t *info, void *pal, void **out)
{
    long n;
    char *b = readall(file, &n);
    if (!b || n < 54 || b[0] != 'B' || b[1] != 'M') {
        free(b);
        return E_FAIL;
    }
    tex *t = com_new(txv, sizeof(tex));
    t->data = b;
    t->n = n;
    strncpy(t->name, file, 63);
    if (info) {
        int32_t i[7] = { 0, 0, 1, 1, 20, 3, 0 };
        memcpy(i, b + 18, 8);
        i[1] = abs(i[1]);
        memcpy(info, i, 28);
    }
    *out = t;
    return S_OK;
}

HRESULT D3DXSaveTextureToFileA(const char *file, int fmt, tex *t, void *pal)
{
    FILE *f = fopen(file, "wb");
    if (!f) return E_FAIL;
    fwrite(t->data, 1, t->n, f);
    fclose(f);
    return S_OK;
}

static HRESULT sp_draw(unk *s, void *t, void *rc, float *c, float *pos, DWORD col)
{
    LOG("HOST_DRAW", "draw sprite %s at %.0f %.0f\n", tx_name(t), pos[0], pos[1]);
    return S_OK;
}

static HRESULT ok(void) { return S_OK; }
static void *spv[12] = { [2] = unk_release, [8] = ok, sp_draw, ok, ok };

HRESULT D3DXCreateSprite(void *dev, void **out)
{
    *out = com_new(spv, sizeof(unk));
    return S_OK;
}

static int fn_text(unk *f, void *sp, const char *s, int n, int32_t *rc, DWORD fmt, DWORD col)
{
    LOG("HOST_DRAW", "draw text at %d %d: %s\n", rc[0], rc[1], s);
    return 16;
}

static void *fnv[15] = { [2] = unk_release, [14] = fn_text };

HRESULT D3DXCreateFontA(void *dev, int h, DWORD w, DWORD wt, DWORD mip, int it, DWORD cs, DWORD op, DWORD q, DWORD pf,
                        const char *face, void **out)
{
    *out = com_new(fnv, sizeof(unk));
    return S_OK;
}

typedef struct { unk u; void *p; } buf;

static uint32_t bf_rel(buf *b)
{
    if (b->u.refs == 1) free(b->p);
    return unk_release(&b->u);
}

static void *bf_ptr(buf *b) { return b->p; }
static void *bfv[4] = { [2] = bf_rel, bf_ptr };

/* ---- mesh (positions only, FVF XYZ) and skin info ---- */
typedef struct { unk u; void *dev; DWORD nv; float *v; char name[64]; } mesh;

static uint32_t me_rel(mesh *m)
{
    if (m->u.refs == 1) free(m->v);
    return unk_release(&m->u);
}

static HRESULT me_draw(mesh *m, DWORD sub)
{
    const float *p = dv_pos(m->dev);
    LOG("HOST_DRAW", "draw mesh %s subset %u at %.2f %.2f %.2f\n", m->name, (unsigned)sub, p[0], p[1], p[2]);
    return S_OK;
}

static DWORD me_nv(mesh *m) { return m->nv; }
static DWORD me_fvf(mesh *m) { return 2; }
static HRESULT me_lock(mesh *m, DWORD fl, void **p)
{
    *p = m->v;
    return S_OK;
}

static void *mev[17] = { 0, unk_addref, me_rel, me_draw, [5] = me_nv, me_fvf, [15] = me_lock, ok };

typedef struct { unk u; DWORD n; char name[16][64]; float off[16][16]; } skin;

static DWORD sk_num(skin *s) { return s->n; }
static const char *sk_name(skin *s, DWORD i) { return s->name[i]; }
static float *sk_off(skin *s, DWORD i) { return s->off[i]; }
static void *skv[18] = { 0, unk_addref, unk_release, [9] = sk_num, [15] = sk_name, [17] = sk_off };

/* ---- animation: sets of matrix keys (time + 16 floats, 4800 ticks a second), a controller of 2 tracks ---- */
typedef struct { float *out; int nk; float *k; } anim;
typedef struct { unk u; int n; anim a[16]; float period; } aset;
typedef struct { aset *s; int en, key, kv; double pos, at; } track;
typedef struct { unk u; int n; aset *s[32]; double time; track t[2]; } actl;

static uint32_t as_rel(aset *s)
{
    if (s->u.refs == 1)
        for (int i = 0; i < s->n; i++) free(s->a[i].k);
    return unk_release(&s->u);
}

static void *asv[3] = { [2] = as_rel };

static uint32_t ac_rel(actl *c)
{
    if (c->u.refs == 1)
        for (int i = 0; i < c->n; i++) as_rel(c->s[i]);
    return unk_release(&c->u);
}

static DWORD ac_max(actl *c) { return 32; }

static HRESULT ac_get(actl *c, DWORD i, aset **s)
{
    if (i >= (DWORD)c->n) return E_FAIL;
    *s = c->s[i];
    unk_addref(&c->s[i]->u);
    return S_OK;
}

/* keyed enables fall due, then each enabled track sets its frames' matrices (keys interpolated) */
static HRESULT ac_adv(actl *c, double dt, void *cb)
{
    c->time += dt;
    for (track *r = c->t; r < c->t + 2; r++) {
        if (r->key && c->time >= r->at) { r->en = r->kv; r->key = 0; }
        if (!r->en || !r->s) continue;
        r->pos += dt;
        aset *s = r->s;
        float tk = s->period > 0 ? fmod(r->pos * 4800, s->period) : 0;
        for (anim *a = s->a; a < s->a + s->n; a++) {
            int j = 0;
            while (j + 1 < a->nk && a->k[(j + 1) * 17] <= tk) j++;
            float *k0 = a->k + j * 17, *k1 = j + 1 < a->nk ? k0 + 17 : k0;
            float w = k1[0] > k0[0] ? (tk - k0[0]) / (k1[0] - k0[0]) : 0;
            for (int m = 0; m < 16 && a->out; m++) a->out[m] = k0[1 + m] + (k1[1 + m] - k0[1 + m]) * w;
        }
    }
    return S_OK;
}

static double ac_time(actl *c) { return c->time; }
static HRESULT ac_set(actl *c, DWORD t, aset *s) { c->t[t].s = s; return S_OK; }
static HRESULT ac_pos(actl *c, DWORD t, double p) { c->t[t].pos = p; return S_OK; }
static HRESULT ac_en(actl *c, DWORD t, int e) { c->t[t].en = e; return S_OK; }

static DWORD ac_key(actl *c, DWORD t, int e, double at)
{
    c->t[t].key = 1;
    c->t[t].kv = e;
    c->t[t].at = at;
    return 1;
}

static HRESULT ac_unkey(actl *c, DWORD t) { c->t[t].key = 0; return S_OK; }
static HRESULT ac_clone(actl *c, DWORD a, DWORD b, DWORD d, DWORD e, actl **out);

static void *acv[42] = { [2] = ac_rel, ac_max, ac_max, ac_max, ac_max, [11] = ac_get, [13] = ac_adv,
                         [15] = ac_time, ac_set, [21] = ac_pos, ac_en, [30] = ac_key, [33] = ac_unkey, [41] = ac_clone };

/* a clone shares the sets and the frames they move; its time starts at 0 */
static HRESULT ac_clone(actl *c, DWORD a, DWORD b, DWORD d, DWORD e, actl **out)
{
    actl *n = com_new(acv, sizeof(actl));
    memcpy(n->s, c->s, sizeof n->s);
    memcpy(n->t, c->t, sizeof n->t);
    n->n = c->n;
    for (int i = 0; i < n->n; i++) unk_addref(&n->s[i]->u);
    *out = n;
    return S_OK;
}

/* ---- frames ---- */
void *D3DXFrameFind(char *f, const char *name)
{
    if (!f) return NULL;
    if (*(char **)f && !strcmp(*(char **)f, name)) return f;
    void *r = D3DXFrameFind(*(char **)(f + 72), name);
    return r ? r : D3DXFrameFind(*(char **)(f + 76), name);
}

/* each mesh container and frame goes back to the allocator (DestroyMeshContainer 3, DestroyFrame 2) */
HRESULT D3DXFrameDestroy(char *f, void *al)
{
    if (!f) return S_OK;
    D3DXFrameDestroy(*(char **)(f + 72), al);
    D3DXFrameDestroy(*(char **)(f + 76), al);
    for (char *c = *(char **)(f + 68), *n; c; c = n) {
        n = *(char **)(c + 32);
        VT(al, 3)(al, c);
    }
    return VT(al, 2)(al, f);
}

/* ---- text .x: tokens are words, "strings" (unquoted), { and }; commas and semicolons only part ---- */
static char *xs;
static void *xal, *xdev, *xroot;
static const char *xfile;

static int tok(char *t)
{
    int n = 0;
    while (*xs && (*xs <= ' ' || *xs == ',' || *xs == ';')) xs++;
    if (!*xs) return *t = 0;
    if (*xs == '{' || *xs == '}') t[n++] = *xs++;
    else if (*xs == '"') {
        for (xs++; *xs && *xs != '"'; xs++) if (n < 63) t[n++] = *xs;
        if (*xs) xs++;
    } else
        for (; *xs > ' ' && !strchr(",;{}", *xs); xs++) if (n < 63) t[n++] = *xs;
    t[n] = 0;
    return 1;
}

static float num(void)
{
    char t[64];
    tok(t);
    return strtof(t, NULL);
}

/* after a block's '{': up to its '}' */
static void skip(void)
{
    char t[64];
    for (int d = 1; d && tok(t);) d += (*t == '{') - (*t == '}');
}

/* after a template's keyword: its optional name, then '{' */
static void open(char *name)
{
    char t[64];
    tok(t);
    if (*t != '{') {
        strcpy(name, t);
        tok(t);
    }
}

/* Mesh: vertices, faces (skipped), materials (D3DXMATERIAL, 72 bytes), skin weights when sk is given */
static mesh *xmesh(float **mat, DWORD *nm, skin **sk)
{
    char t[64];
    open(t);
    mesh *m = com_new(mev, sizeof(mesh));
    m->dev = xdev;
    m->nv = num();
    m->v = malloc(m->nv * 12);
    strncpy(m->name, xfile, 63);
    for (DWORD i = 0; i < m->nv * 3; i++) m->v[i] = num();
    for (int n = num(); n > 0; n--)
        for (int i = num(); i > 0; i--) num();
    while (tok(t) && *t != '}') {
        if (!strcmp(t, "MeshMaterialList")) {
            open(t);
            *nm = num();
            *mat = calloc(*nm, 72);
            for (int n = num(); n > 0; n--) num();
            for (float *f = *mat; tok(t) && *t != '}';) {
                if (strcmp(t, "Material")) continue;
                open(t);
                for (int i = 0; i < 4; i++) f[i] = num();
                f[16] = num();
                for (int i = 8; i < 15; i++) f[i] = i == 11 ? 1 : num();
                f[15] = 1;
                skip();
                f += 18;
            }
        } else if (sk && !strcmp(t, "SkinWeights")) {
            if (!*sk) *sk = com_new(skv, sizeof(skin));
            skin *s = *sk;
            open(t);
            tok(s->name[s->n]);
            for (int n = num() * 2; n > 0; n--) num();
            for (int i = 0; i < 16; i++) s->off[s->n][i] = num();
            s->n++;
            skip();
        } else if (*t == '{')
            skip();
    }
    return m;
}

/* Frame: CreateFrame (slot 0), its matrix, child frames in order, mesh containers (CreateMeshContainer 1) */
static char *xframe(void)
{
    char t[64], name[64] = "";
    char *f = NULL, **p;
    open(name);
    VT(xal, 0)(xal, name, &f);
    while (tok(t) && *t != '}') {
        if (!strcmp(t, "FrameTransformMatrix")) {
            open(t);
            for (int i = 0; i < 16; i++) ((float *)(f + 4))[i] = num();
            skip();
        } else if (!strcmp(t, "Frame")) {
            for (p = (char **)(f + 76); *p; p = (char **)(*p + 72));
            *p = xframe();
        } else if (!strcmp(t, "Mesh")) {
            float *mat = NULL;
            DWORD nm = 0;
            skin *sk = NULL;
            struct { int type; mesh *m; } md = { 1, xmesh(&mat, &nm, &sk) };
            for (p = (char **)(f + 68); *p; p = (char **)(*p + 32));
            VT(xal, 1)(xal, name, &md, mat, NULL, nm, NULL, sk, p);
            me_rel(md.m);
            if (sk) unk_release(&sk->u);
            free(mat);
        } else if (*t == '{')
            skip();
    }
    return f;
}

/* AnimationSet { Animation { {Frame} AnimationKey { 4; keys; time; 16; matrix;;, ... } } } */
static void xset(actl *c)
{
    char t[64];
    aset *s = com_new(asv, sizeof(aset));
    c->s[c->n++] = s;
    open(t);
    while (tok(t) && *t != '}') {
        if (strcmp(t, "Animation")) continue;
        anim *a = &s->a[s->n++];
        open(t);
        while (tok(t) && *t != '}') {
            if (*t == '{') {
                tok(t);
                char *f = D3DXFrameFind(xroot, t);
                a->out = f ? (float *)(f + 4) : NULL;
                skip();
            } else if (!strcmp(t, "AnimationKey")) {
                open(t);
                num();
                a->nk = num();
                a->k = malloc(a->nk * 68);
                for (float *k = a->k; k < a->k + a->nk * 17; k += 17) {
                    k[0] = num();
                    for (int i = num(); i > 0; i--) k[17 - i] = num();
                    s->period = fmaxf(s->period, k[0]);
                }
                skip();
            }
        }
    }
}

static char *xopen(const char *file, void *dev)
{
    long n;
    char *b = readall(file, &n);
    if (b && strncmp(b, "xof ", 4)) {
        free(b);
        b = NULL;
    }
    xs = b;
    xdev = dev;
    xfile = file;
    return b;
}

HRESULT D3DXLoadMeshHierarchyFromXA(const char *file, DWORD opt, void *dev, void *al, void *ud, char **root, actl **ctl)
{
    char t[64], *b = xopen(file, dev), **p = root;
    if (!b) return E_FAIL;
    actl *c = com_new(acv, sizeof(actl));
    xal = al;
    *root = NULL;
    while (tok(t)) {
        if (!strcmp(t, "Frame")) {
            *p = xframe();
            p = (char **)(*p + 72);
            xroot = *root;
        } else if (!strcmp(t, "AnimationSet"))
            xset(c);
        else if (*t == '{')
            skip();
    }
    free(b);
    c->t[0].s = c->n ? c->s[0] : NULL;
    c->t[0].en = 1;
    *ctl = c;
    return *root ? S_OK : E_FAIL;
}

/* the first Mesh of the file; materials in a buffer of D3DXMATERIAL */
HRESULT D3DXLoadMeshFromXA(const char *file, DWORD opt, void *dev, void **adj, buf **mat, void **eff, DWORD *nm, mesh **out)
{
    char t[64], *b = xopen(file, dev);
    float *m = NULL;
    *nm = 0;
    while (b && tok(t) && strcmp(t, "Mesh"));
    if (!b || !*t) {
        free(b);
        return E_FAIL;
    }
    *out = xmesh(&m, nm, NULL);
    *mat = com_new(bfv, sizeof(buf));
    (*mat)->p = m;
    free(b);
    return S_OK;
}
