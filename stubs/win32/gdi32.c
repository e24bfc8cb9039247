/* Stand-in for the gdi32 functions the code P/Invokes (XOR rubber band of Win32XORPenDrawer, the
 * launcher's AddFontResource). Drawing does nothing: device contexts and bitmaps are dummy handles; only
 * the pen position and drawing mode are kept, so MoveToEx and SetROP2 report the previous ones. */
#include <stdint.h>

typedef struct { int x, y; } POINT;

static POINT g_pen;
static intptr_t g_rop2 = 13; /* R2_COPYPEN */

intptr_t CreateCompatibleDC(intptr_t hdc) { return 0x2dc; }
intptr_t CreateCompatibleBitmap(intptr_t hdc, int width, int height) { return 0xb17; }
intptr_t SelectObject(intptr_t hdc, intptr_t obj) { return 0; }
int BitBlt(intptr_t dst, int x, int y, int w, int h, intptr_t src, int sx, int sy, unsigned int rop) { return 1; }
int DeleteObject(intptr_t obj) { return 1; }
int AddFontResource(const char *file) { return 1; }  /* DorveVik launcher: font registration, nothing to add here */

int MoveToEx(intptr_t hdc, intptr_t x, intptr_t y, POINT *prev)
{
    if (prev)
        *prev = g_pen;
    g_pen.x = (int)x;
    g_pen.y = (int)y;
    return 1;
}

intptr_t LineTo(intptr_t hdc, intptr_t x, intptr_t y)
{
    g_pen.x = (int)x;
    g_pen.y = (int)y;
    return 1;
}

intptr_t SetROP2(intptr_t hdc, intptr_t mode)
{
    intptr_t old = g_rop2;
    g_rop2 = mode;
    return old;
}
