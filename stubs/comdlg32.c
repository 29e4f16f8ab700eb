/* Stand-in for comdlg32.dll: the open-file box answers with the path in HOST_OPEN (cancelled when it
   is unset). Only what the program calls. */
#include "host.h"

int GetOpenFileNameA(uint8_t *ofn)
{
    char *file = *(char **)(ofn + 28);  /* lpstrFile */
    DWORD max = *(DWORD *)(ofn + 32);   /* nMaxFile */
    const char *path = getenv("HOST_OPEN");
    if (!path || strlen(path) >= max) return 0;
    strcpy(file, path);
    return 1;
}
