/* Stand-in for the Windows host's user32.dll and gdi32.dll, used only off Windows (mapped by
   L2Launcher.exe.config): just the three entries Native in src/UITheme.cs calls. */
#include <stdint.h>

typedef struct { uint32_t GdiplusVersion; void *DebugEventCallback; int SuppressBackgroundThread, SuppressExternalCodecs; } GdiplusStartupInput;
int GdiplusStartup(uintptr_t *token, const GdiplusStartupInput *input, void *output);
int GdipCreatePath(int fillMode, void **path);
int GdipAddPathArc(void *path, float x, float y, float width, float height, float startAngle, float sweepAngle);
int GdipClosePathFigure(void *path);
int GdipCreateRegionPath(void *path, void **region);
int GdipDeletePath(void *path);

/* No capture is held here, so releasing it always succeeds. */
int ReleaseCapture(void) { return 1; }

/* There is no system move loop to start: the message is taken and nothing happens. */
int SendMessage(void *hwnd, int msg, int wParam, int lParam) { return 0; }

/* The rounded rectangle (corner ellipse w x h) as a libgdiplus region; under Mono, Region.FromHrgn
   takes that region as the handle. libgdiplus is started once first, as gdi32 needs no start. */
void *CreateRoundRectRgn(int left, int top, int right, int bottom, int w, int h) {
    static int started;
    void *path, *region = 0;
    if (!started) { uintptr_t token; GdiplusStartupInput input = { 1, 0, 0, 0 }; started = GdiplusStartup(&token, &input, 0) == 0; }
    GdipCreatePath(0, &path);
    GdipAddPathArc(path, left, top, w, h, 180, 90);
    GdipAddPathArc(path, right - w, top, w, h, 270, 90);
    GdipAddPathArc(path, right - w, bottom - h, w, h, 0, 90);
    GdipAddPathArc(path, left, bottom - h, w, h, 90, 90);
    GdipClosePathFigure(path);
    GdipCreateRegionPath(path, &region);
    GdipDeletePath(path);
    return region;
}
