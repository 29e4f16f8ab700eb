/* Stand-in for user32.dll: one window (handle 1) with a message queue; keys replayed from the file
   that HOST_KEYS names, one line of held keys per frame (a line is taken each time PeekMessageA finds
   the queue empty); at the end of that file the window is sent WM_CLOSE, which DefWindowProcA answers
   by destroying the window (WM_DESTROY to its procedure); PostQuitMessage posts WM_QUIT. MessageBoxA prints its text and takes its answer from the file's next
   line (YES, NO, OK or CANCEL). Without HOST_KEYS nothing is held and the window stays open.
   A line: key names separated by blanks, "#" starts a comment, "*N" holds the line for N frames;
   a name is one character (a letter or digit: its key) or RET, ESC, SPC, LEFT, UP, RIGHT, DOWN. */
#include "host.h"
#include <ctype.h>

typedef int32_t (*WNDPROC)(void *, uint32_t, uint32_t, int32_t);
typedef struct { void *hwnd; uint32_t message, wParam; int32_t lParam; DWORD time; int32_t x, y; } MSG;

static WNDPROC proc;
static MSG queue[8];
static int queued, shut;
static FILE *keys;
static int opened, repeat;
static char held[256], line[256];

static void post(uint32_t message)
{
    MSG m = { (void *)1, message };
    queue[queued++] = m;
}

/* the next line of the key file without its comment; NULL at its end */
static char *next(void)
{
    if (!opened) {
        opened = 1;
        if (getenv("HOST_KEYS")) keys = fopen(getenv("HOST_KEYS"), "r");
    }
    if (!keys || !fgets(line, sizeof line, keys)) return NULL;
    line[strcspn(line, "#")] = 0;
    return line;
}

static int vk(const char *t)
{
    static const char *name[] = { "RET", "ESC", "SPC", "LEFT", "UP", "RIGHT", "DOWN" };
    static const int code[] = { 13, 27, 32, 37, 38, 39, 40 };
    if (!t[1]) return toupper((unsigned char)t[0]);
    for (int i = 0; i < 7; i++)
        if (!strcmp(t, name[i])) return code[i];
    return 0;
}

/* a frame: the next line's keys are held; at the end of the file the window closes */
static void frame(void)
{
    char *l, *t;
    if (repeat > 0) {
        repeat--;
        return;
    }
    memset(held, 0, sizeof held);
    if (!(l = next())) {
        if (getenv("HOST_KEYS") && !shut) {
            shut = 1;
            post(0x10); /* WM_CLOSE */
        }
        return;
    }
    for (t = strtok(l, " \t\r\n"); t; t = strtok(NULL, " \t\r\n")) {
        if (*t == '*') repeat = atoi(t + 1) - 1;
        else held[vk(t)] = 1;
    }
}

uint16_t RegisterClassExA(const uint8_t *wc)
{
    proc = *(WNDPROC *)(wc + 8); /* lpfnWndProc */
    return 1;
}

void *CreateWindowExA(DWORD ex, const char *cls, const char *title, DWORD style, int x, int y, int w, int h,
                      void *parent, void *menu, void *inst, void *param)
{
    return (void *)1;
}

int ShowWindow(void *hwnd, int show) { return 0; }

int UpdateWindow(void *hwnd) { return 1; }

int32_t DefWindowProcA(void *hwnd, uint32_t message, uint32_t wp, int32_t lp)
{
    if (message == 0x10) proc(hwnd, 2, 0, 0); /* WM_CLOSE: the window goes, WM_DESTROY */
    return 0;
}

void PostQuitMessage(int code) { post(0x12); } /* WM_QUIT */

int PeekMessageA(MSG *m, void *hwnd, uint32_t min, uint32_t max, uint32_t remove)
{
    if (!queued) {
        frame();
        return 0;
    }
    *m = queue[0];
    if (remove & 1) memmove(queue, queue + 1, --queued * sizeof *queue);
    return 1;
}

int TranslateMessage(const MSG *m) { return 0; }

int32_t DispatchMessageA(const MSG *m) { return proc(m->hwnd, m->message, m->wParam, m->lParam); }

int16_t GetAsyncKeyState(int key) { return held[key & 255] ? (int16_t)0x8000 : 0; }

/* on a UTF-8 system: steps over a whole character */
char *CharNextA(const char *p)
{
    if (*p) p++;
    while ((*p & 0xc0) == 0x80) p++;
    return (char *)p;
}

int MessageBoxA(void *hwnd, const char *text, const char *caption, uint32_t type)
{
    static const char *name[] = { "OK", "CANCEL", "", "", "", "YES", "NO" };
    char *l = next(), *t = l ? strtok(l, " \t\r\n") : NULL;
    printf("MessageBoxA: %s: %s\n", caption, text);
    fflush(stdout);
    for (int i = 0; t && i < 7; i++)
        if (!strcmp(t, name[i])) return i + 1;
    return 2; /* IDCANCEL */
}
