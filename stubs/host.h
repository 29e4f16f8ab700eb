/* Stand-ins for the Windows host (user32, kernel32, gdi32, comdlg32, winmm, d3d9, d3dx9, dsound)
   that the program calls, built as one 32-bit shared library (libhost.so). Plain C, cdecl throughout;
   a COM object is a struct whose first field points at its table of methods. */
#ifndef HOST_H
#define HOST_H
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t HRESULT;
typedef uint32_t DWORD;
#define S_OK 0
#define E_FAIL ((HRESULT)0x80004005)

/* a line on stdout when the environment variable names it ("HOST_DRAW", "HOST_SOUND") */
#define LOG(var, ...) do { if (getenv(var)) { printf(__VA_ARGS__); fflush(stdout); } } while (0)

typedef struct { void **vt; int refs; } unk;   /* every stand-in COM object starts so */
uint32_t unk_addref(unk *self);
uint32_t unk_release(unk *self);               /* frees the object when its count reaches 0 */
void *com_new(void **vt, size_t size);         /* zeroed object, count 1 */

#endif
