/* Stand-in for kernel32.dll: the current directory, Sleep, integer profile strings read from an .ini
   file, and IsDBCSLeadByte on a UTF-8 system (no byte leads a double-byte character). Only what the
   program calls. */
#include "host.h"
#include <unistd.h>

DWORD GetCurrentDirectoryA(DWORD size, char *buf) { return getcwd(buf, size) ? (DWORD)strlen(buf) : 0; }

int SetCurrentDirectoryA(const char *dir) { return chdir(dir) == 0; }

void Sleep(DWORD ms) { usleep(ms * 1000u); }

/* key=value under [app] in the file; def when either is missing */
DWORD GetPrivateProfileIntA(const char *app, const char *key, int def, const char *file)
{
    char l[256], *v;
    int in = 0;
    FILE *f = fopen(file, "r");
    if (!f) return def;
    while (fgets(l, sizeof l, f)) {
        l[strcspn(l, "\r\n")] = 0;
        if (*l == '[') in = !strncmp(l + 1, app, strlen(app)) && l[strlen(app) + 1] == ']';
        else if (in && (v = strchr(l, '=')) && v - l == (int)strlen(key) && !strncmp(l, key, v - l)) {
            def = atoi(v + 1);
            break;
        }
    }
    fclose(f);
    return def;
}

int IsDBCSLeadByte(uint8_t c) { return 0; }
