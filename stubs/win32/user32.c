/* Stand-in for the user32 functions the code P/Invokes, and kernel32 GetModuleHandle/GetLastError.
 * Hooks (SetWindowsHookEx) and subclassed window procedures (SetWindowLong GWL_WNDPROC) are kept
 * and called in Windows' order: newest hook first, CallNextHookEx goes on to the next older one.
 * The host fires them through the Tg* exports at the end. Other window calls are plain: every
 * window is the view, whose screen rectangle the host sets (TgSetViewRect); there is no child
 * window, no focus and no message queue (key messages posted to the main window are printed and kept). */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <limits.h>

typedef int (*HOOKPROC)(int code, int wParam, void *lParam);
typedef intptr_t (*WNDPROC)(intptr_t hwnd, int msg, intptr_t wParam, intptr_t lParam);
typedef struct { int left, top, right, bottom; } RECT;
typedef struct { int x, y; } POINT;
typedef struct { uint32_t vkCode, scanCode, flags, time; uintptr_t dwExtraInfo; } KBDLLHOOKSTRUCT;
typedef struct { POINT pt; uint32_t mouseData, flags, time; uintptr_t dwExtraInfo; } MSLLHOOKSTRUCT;

#define WH_KEYBOARD_LL 13
#define WH_MOUSE_LL 14
#define GWL_WNDPROC (-4)
#define WM_KEYDOWN 0x100
#define WM_KEYUP 0x101
#define WM_MOUSEMOVE 0x200
#define MAX_ITEMS 64

/* kind 0 keyboard, 1 mouse, 2 any other hook type */
static struct { int id, kind; HOOKPROC proc; } g_hooks[MAX_ITEMS];
static int g_nhooks, g_lastid;
static __thread int t_cur, t_kind;  /* hook being called on this thread */
static struct { intptr_t hwnd; WNDPROC proc; } g_wnds[MAX_ITEMS];
static int g_nwnds;
static RECT g_view = { 0, 0, 800, 600 };
static unsigned char g_keys[256];
static uint32_t g_time;

static intptr_t def_wndproc(intptr_t hwnd, int msg, intptr_t wParam, intptr_t lParam) { return 0; }

/* calls the newest hook of the kind older than id 'below' */
static int call_hook(int kind, int below, int code, int wParam, void *lParam)
{
    int i, best = -1, save_cur = t_cur, save_kind = t_kind, r;
    for (i = 0; i < g_nhooks; i++)
        if (g_hooks[i].kind == kind && g_hooks[i].id < below && (best < 0 || g_hooks[i].id > g_hooks[best].id))
            best = i;
    if (best < 0)
        return 0;
    t_cur = g_hooks[best].id;
    t_kind = kind;
    r = g_hooks[best].proc(code, wParam, lParam);
    t_cur = save_cur;
    t_kind = save_kind;
    return r;
}

int SetWindowsHookEx(int idHook, void *lpfn, void *hInstance, int threadId)
{
    if (g_nhooks == MAX_ITEMS || !lpfn)
        return 0;
    g_hooks[g_nhooks].id = ++g_lastid;
    g_hooks[g_nhooks].kind = idHook == WH_KEYBOARD_LL ? 0 : idHook == WH_MOUSE_LL ? 1 : 2;
    g_hooks[g_nhooks].proc = (HOOKPROC)lpfn;
    return g_hooks[g_nhooks++].id;
}

int UnhookWindowsHookEx(int idHook)
{
    int i;
    for (i = 0; i < g_nhooks; i++)
        if (g_hooks[i].id == idHook) {
            g_hooks[i] = g_hooks[--g_nhooks];
            return 1;
        }
    return 0;
}

int CallNextHookEx(int idHook, int nCode, int wParam, void *lParam)
{
    int i;
    if (t_cur)
        return call_hook(t_kind, t_cur, nCode, wParam, lParam);
    for (i = 0; i < g_nhooks; i++)
        if (g_hooks[i].id == idHook)
            return call_hook(g_hooks[i].kind, idHook, nCode, wParam, lParam);
    return 0;
}

int GetKeyboardState(unsigned char *state)
{
    memcpy(state, g_keys, 256);
    return 1;
}

/* US layout without dead keys: 1 and the character when the key makes one, else 0 */
int ToAscii(int vk, int scan, const unsigned char *state, unsigned char *out, int flags)
{
    static const char oem[] = ";=,-./`", oem2[] = "[\\]'";
    int shift = state && (state[0x10] & 0x80), caps = state && (state[0x14] & 1), c = 0;
    if (vk == 0x08 || vk == 0x09 || vk == 0x0D || vk == 0x1B || vk == 0x20 || (vk >= 0x30 && vk <= 0x39))
        c = vk;
    else if (vk >= 0x41 && vk <= 0x5A)
        c = (shift != caps) ? vk : vk + 32;
    else if (vk >= 0x60 && vk <= 0x69)
        c = '0' + vk - 0x60;
    else if (vk >= 0x6A && vk <= 0x6F && vk != 0x6C)
        c = "*+ -./"[vk - 0x6A];
    else if (vk >= 0xBA && vk <= 0xC0)
        c = oem[vk - 0xBA];
    else if (vk >= 0xDB && vk <= 0xDE)
        c = oem2[vk - 0xDB];
    if (!c)
        return 0;
    out[0] = (unsigned char)c;
    out[1] = 0;
    return 1;
}

/* Each procedure set is kept with the one it replaced. One that puts back the procedure it replaced
 * while a newer one still calls it (the code puts them back from finalizers, which run in any order)
 * drops out of the chain: it is "gone", and calls to it through CallWindowProc go on to the one it
 * had replaced, as the chain would have run without it. */
static struct { intptr_t hwnd; WNDPROC proc, prev; } g_subs[MAX_ITEMS];
static int g_nsubs;
static struct { WNDPROC proc, prev; } g_gone[MAX_ITEMS];
static int g_ngone;

static void drop_gone(WNDPROC p)
{
    int i;
    for (i = 0; i < g_ngone; i++)
        if (g_gone[i].proc == p)
            g_gone[i--] = g_gone[--g_ngone];
}

static WNDPROC live_proc(WNDPROC p)
{
    int i, n = 0;
    for (i = 0; i < g_ngone && n <= g_ngone; i++)
        if (g_gone[i].proc == p) {
            p = g_gone[i].prev;
            i = -1;
            n++;
        }
    return p;
}

intptr_t SetWindowLong(intptr_t hWnd, int nIndex, intptr_t dwNewLong)
{
    int i, j;
    intptr_t old = (intptr_t)def_wndproc;
    if (nIndex != GWL_WNDPROC)
        return 0;
    for (i = 0; i < g_nwnds && g_wnds[i].hwnd != hWnd; i++)
        ;
    if (i < g_nwnds)
        old = (intptr_t)g_wnds[i].proc;
    else if (g_nwnds < MAX_ITEMS)
        g_wnds[g_nwnds++].hwnd = hWnd;
    else
        return 0;
    for (j = 0; j < g_nsubs && !(g_subs[j].hwnd == hWnd && (intptr_t)g_subs[j].prev == dwNewLong); j++)
        ;
    if (j < g_nsubs) {
        /* put back by the one that replaced it; out of order, the newest stays and that one is gone */
        if ((intptr_t)g_subs[j].proc != old && g_ngone < MAX_ITEMS) {
            g_gone[g_ngone].proc = g_subs[j].proc;
            g_gone[g_ngone++].prev = g_subs[j].prev;
            dwNewLong = old;
        } else {
            dwNewLong = (intptr_t)live_proc((WNDPROC)dwNewLong);
            drop_gone(g_subs[j].prev);
        }
        g_subs[j] = g_subs[--g_nsubs];
    } else if (g_nsubs < MAX_ITEMS) {
        drop_gone((WNDPROC)dwNewLong);
        g_subs[g_nsubs].hwnd = hWnd;
        g_subs[g_nsubs].proc = (WNDPROC)dwNewLong;
        g_subs[g_nsubs++].prev = (WNDPROC)old;
    }
    if (dwNewLong && dwNewLong != (intptr_t)def_wndproc)
        g_wnds[i].proc = (WNDPROC)dwNewLong;
    else
        g_wnds[i] = g_wnds[--g_nwnds];
    return old;
}

/* the 64-bit name of the same call */
intptr_t SetWindowLongPtr(intptr_t hWnd, int nIndex, intptr_t dwNewLong)
{
    return SetWindowLong(hWnd, nIndex, dwNewLong);
}

intptr_t CallWindowProc(intptr_t wndProc, intptr_t hWnd, int msg, intptr_t wParam, intptr_t lParam)
{
    wndProc = (intptr_t)live_proc((WNDPROC)wndProc);
    return wndProc ? ((WNDPROC)wndProc)(hWnd, msg, wParam, lParam) : 0;
}

/* sent to the window procedure the code put on the window, if any */
intptr_t SendMessage(intptr_t hWnd, unsigned int msg, unsigned int wParam, intptr_t lParam)
{
    int i;
    for (i = 0; i < g_nwnds; i++)
        if (g_wnds[i].hwnd == hWnd)
            return g_wnds[i].proc(hWnd, (int)msg, wParam, lParam);
    return 0;
}

/* Key messages posted to the main window (0) are printed and kept; TgPostedKeys hands them out and clears them. */
static char s_posted[256];
static int s_nposted;
int PostMessage(intptr_t hWnd, unsigned int msg, unsigned int wParam, unsigned int lParam)
{
    if (hWnd == 0 && msg == 0x100)
    {
        printf(wParam > 32 && wParam < 127 ? "PostMessage 主窗口 WM_KEYDOWN %c\n" : "PostMessage 主窗口 WM_KEYDOWN 0x%X\n", wParam);
        fflush(stdout);
        if (s_nposted < (int)sizeof(s_posted)) { s_posted[s_nposted++] = (char)wParam; }
    }
    return 1;
}

int TgPostedKeys(char *buf, int max)
{
    int n = s_nposted < max ? s_nposted : max;
    memcpy(buf, s_posted, n);
    s_nposted = 0;
    return n;
}

int GetWindowRect(intptr_t hWnd, RECT *rc)
{
    *rc = g_view;
    return 1;
}

int GetClientRect(intptr_t hWnd, RECT *rc)
{
    rc->left = rc->top = 0;
    rc->right = g_view.right - g_view.left;
    rc->bottom = g_view.bottom - g_view.top;
    return 1;
}

int ClientToScreen(intptr_t hWnd, POINT *pt)
{
    pt->x += g_view.left;
    pt->y += g_view.top;
    return 1;
}

int ScreenToClient(intptr_t hWnd, POINT *pt)
{
    pt->x -= g_view.left;
    pt->y -= g_view.top;
    return 1;
}

intptr_t FindWindowEx(intptr_t parent, intptr_t after, const char *cls, const char *title) { return 0; }
int EnumChildWindows(intptr_t parent, void *proc, intptr_t lParam) { return 0; }
intptr_t SetFocus(intptr_t hWnd) { return 0; }
intptr_t GetParent(intptr_t hWnd) { return 0; }
int GetWindowText(intptr_t hWnd, char *text, int max)
{
    if (max > 0)
        text[0] = 0;
    return 0;
}
intptr_t WindowFromPoint(void *pt) { return 0; }
void mouse_event(unsigned int flags, unsigned int dx, unsigned int dy, unsigned int data, int extra) { }
intptr_t GetForegroundWindow(void) { return 0; }
intptr_t GetActiveWindow(void) { return 0; }
intptr_t GetTopWindow(intptr_t hWnd) { return 0; }
int SetForegroundWindow(intptr_t hWnd) { return 1; }
intptr_t GetDC(intptr_t hWnd) { return 0x1dc; }
int ReleaseDC(intptr_t hWnd, intptr_t hdc) { return 1; }
int SetSystemCursor(intptr_t hcur, unsigned int id) { return 1; }
int SystemParametersInfo(unsigned int action, unsigned int param, void *pv, unsigned int winIni) { return 1; }

/* kernel32 */
intptr_t GetModuleHandle(const char *name) { return 0x400000; }
unsigned int GetLastError(void) { return 0; }

/* Exports for the host (dll "tgwin32") */

/* key down then up through the keyboard hooks; returns how many keyboard hooks there are */
int TgFireKey(int vk)
{
    KBDLLHOOKSTRUCT k = { (uint32_t)vk & 0xFF, 0, 0, ++g_time, 0 };
    int i, n = 0;
    g_keys[vk & 0xFF] |= 0x80;
    call_hook(0, INT_MAX, 0, WM_KEYDOWN, &k);
    g_keys[vk & 0xFF] &= 0x7F;
    k.flags = 0x80;
    k.time = ++g_time;
    call_hook(0, INT_MAX, 0, WM_KEYUP, &k);
    for (i = 0; i < g_nhooks; i++)
        n += g_hooks[i].kind == 0;
    return n;
}

int TgHookCount(int kind)
{
    int i, n = 0;
    for (i = 0; i < g_nhooks; i++)
        n += g_hooks[i].kind == kind;
    return n;
}

/* window procedures put on windows and not yet put back */
int TgSubclassCount(void)
{
    return g_nsubs;
}

/* screen point: mouse hooks get a move, each subclassed window WM_MOUSEMOVE in client coords */
void TgMoveMouse(int x, int y)
{
    MSLLHOOKSTRUCT m = { { x, y }, 0, 0, ++g_time, 0 };
    intptr_t hwnds[MAX_ITEMS];
    intptr_t lParam = (intptr_t)(((uint32_t)(y - g_view.top) & 0xFFFF) << 16 | ((uint32_t)(x - g_view.left) & 0xFFFF));
    int i, j, n = g_nwnds;
    call_hook(1, INT_MAX, 0, WM_MOUSEMOVE, &m);
    for (i = 0; i < n; i++)
        hwnds[i] = g_wnds[i].hwnd;
    for (i = 0; i < n; i++)
        for (j = 0; j < g_nwnds; j++)
            if (g_wnds[j].hwnd == hwnds[i]) {
                g_wnds[j].proc(hwnds[i], WM_MOUSEMOVE, 0, lParam);
                break;
            }
}

void TgSetViewRect(int l, int t, int r, int b)
{
    g_view.left = l;
    g_view.top = t;
    g_view.right = r;
    g_view.bottom = b;
}
