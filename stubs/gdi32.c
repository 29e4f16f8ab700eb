/* Stand-in for gdi32.dll: stock objects are handles that draw nothing. Only what the program calls. */
#include "host.h"

void *GetStockObject(int i) { return (void *)(intptr_t)(0x100 + i); }
