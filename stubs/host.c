/* Stand-in pieces shared by the others: operator new/delete of the C++ runtime, COM counting. */
#include "host.h"

void *op_new(uint32_t size) { return calloc(1, size ? size : 1); }
void op_delete(void *p) { free(p); }

void *com_new(void **vt, size_t size)
{
    unk *u = calloc(1, size);
    u->vt = vt;
    u->refs = 1;
    return u;
}

uint32_t unk_addref(unk *self) { return ++self->refs; }

uint32_t unk_release(unk *self)
{
    int r = --self->refs;
    if (r <= 0) free(self);
    return r < 0 ? 0 : r;
}
