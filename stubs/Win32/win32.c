/*
 * Stand-in for the Windows system DLLs GDI32.dll and USER32.dll, which Linux lacks.
 * It is not Windows: it exports only the bitmap, icon, DC and clipboard listener functions that
 * 003_WindowsWin32/src/PInvoke.g.cs declares, draws nothing, and answers from its arguments and
 * from what earlier calls registered.
 * The test build compiles this one file once and links it under each DLL name, so both share one
 * state (an icon is made from a bitmap that GDI32 created).
 */
#include <stdint.h>
#include <stddef.h>

typedef int BOOL;
typedef struct { int32_t x, y; } POINT;
typedef struct {
    uint32_t biSize; int32_t biWidth, biHeight; uint16_t biPlanes, biBitCount;
    uint32_t biCompression, biSizeImage; int32_t biXPelsPerMeter, biYPelsPerMeter;
    uint32_t biClrUsed, biClrImportant;
} BITMAPINFOHEADER;
typedef struct { BOOL fIcon; uint32_t xHotspot, yHotspot; void *hbmMask, *hbmColor; } ICONINFO;

#define SLOTS 1024
enum { FREE, BITMAP, ICON };
static int objects[SLOTS];                 /* handle n is (void *)(uintptr_t)(n * 16 + 0x1000) */
static struct { void *hdc; POINT origin; int mode; } dcs[SLOTS];
static void *listeners[SLOTS];

static void *create(int kind)
{
    for (int n = 1; n < SLOTS; n++)
        if (objects[n] == FREE) { objects[n] = kind; return (void *)(uintptr_t)(n * 16 + 0x1000); }
    return NULL;
}

static int slot(void *handle, int kind)
{
    uintptr_t value = (uintptr_t)handle;
    if (value < 0x1000 || (value - 0x1000) % 16) return 0;
    uintptr_t n = (value - 0x1000) / 16;
    return n > 0 && n < SLOTS && objects[n] == kind ? (int)n : 0;
}

static int dc(void *hdc)
{
    if (!hdc) return -1;
    for (int n = 0; n < SLOTS; n++) if (dcs[n].hdc == hdc) return n;
    for (int n = 0; n < SLOTS; n++)
        if (!dcs[n].hdc) { dcs[n].hdc = hdc; dcs[n].mode = 1; return n; }
    return -1;
}

void *CreateBitmap(int width, int height, uint32_t planes, uint32_t bitCount, void *bits)
{
    (void)bits;
    if (width <= 0 || height <= 0 || planes != 1 || bitCount == 0 || bitCount > 32) return NULL;
    return create(BITMAP);
}

BOOL DeleteObject(void *object)
{
    int n = slot(object, BITMAP);
    if (!n) return 0;
    objects[n] = FREE;
    return 1;
}

BOOL SetBrushOrgEx(void *hdc, int x, int y, POINT *previous)
{
    int n = dc(hdc);
    if (n < 0) return 0;
    if (previous) *previous = dcs[n].origin;
    dcs[n].origin.x = x;
    dcs[n].origin.y = y;
    return 1;
}

int SetStretchBltMode(void *hdc, int mode)
{
    int n = dc(hdc);
    if (n < 0 || mode < 1 || mode > 4) return 0;
    int previous = dcs[n].mode;
    dcs[n].mode = mode;
    return previous;
}

int StretchDIBits(void *hdc, int xDest, int yDest, int destWidth, int destHeight, int xSrc, int ySrc,
                  int srcWidth, int srcHeight, const void *bits, const BITMAPINFOHEADER *info,
                  uint32_t usage, uint32_t rop)
{
    (void)xDest; (void)yDest; (void)xSrc; (void)rop;
    if (dc(hdc) < 0 || !bits || !info || info->biSize < sizeof(BITMAPINFOHEADER) || info->biPlanes != 1) return 0;
    switch (info->biBitCount) { case 1: case 4: case 8: case 16: case 24: case 32: break; default: return 0; }
    if (info->biWidth <= 0 || info->biHeight == 0 || usage > 1 || destWidth == 0 || destHeight == 0 || srcWidth <= 0 || srcHeight <= 0) return 0;
    /* The scan lines copied are the source rows that lie inside the DIB. */
    long rows = info->biHeight < 0 ? -(long)info->biHeight : info->biHeight;
    long end = (long)ySrc + srcHeight < rows ? (long)ySrc + srcHeight : rows;
    long start = ySrc < 0 ? 0 : ySrc;
    return end > start ? (int)(end - start) : 0;
}

void *CreateIconIndirect(const ICONINFO *info)
{
    if (!info || !slot(info->hbmMask, BITMAP) || (info->hbmColor && !slot(info->hbmColor, BITMAP))) return NULL;
    return create(ICON);
}

BOOL DestroyIcon(void *icon)
{
    int n = slot(icon, ICON);
    if (!n) return 0;
    objects[n] = FREE;
    return 1;
}

BOOL AddClipboardFormatListener(void *hwnd)
{
    if (!hwnd) return 0;
    for (int n = 0; n < SLOTS; n++) if (listeners[n] == hwnd) return 0;
    for (int n = 0; n < SLOTS; n++) if (!listeners[n]) { listeners[n] = hwnd; return 1; }
    return 0;
}

BOOL RemoveClipboardFormatListener(void *hwnd)
{
    for (int n = 0; hwnd && n < SLOTS; n++) if (listeners[n] == hwnd) { listeners[n] = NULL; return 1; }
    return 0;
}
