/* Stand-in for user32.dll (Windows' window and display API) under Mono on Linux: libuser32.so answers
 * [DllImport("user32.dll")]. Called entry points only. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "process.h"

/* --- HardwareDetector --- */

/* EnumDisplaySettingsW for any device: the display modes come from USER32_DISPLAY_MODES, a comma-separated
 * list of WIDTHxHEIGHT@HZ whose first entry is also the current mode (ENUM_CURRENT_SETTINGS, -1); default
 * "1920x1080@60". Fills dmFields, dmPelsWidth, dmPelsHeight and dmDisplayFrequency of the DEVMODEW. */
int EnumDisplaySettingsW(const uint16_t *device, uint32_t mode, unsigned char *devmode)
{
    const char *p = getenv("USER32_DISPLAY_MODES");
    uint32_t fields = 0x80000 | 0x100000 | 0x400000, width, height, hz;
    (void)device;
    if (!p || !*p)
        p = "1920x1080@60";
    for (uint32_t i = mode == 0xFFFFFFFFu ? 0 : mode; i > 0; i--)
        if (!(p = strchr(p, ',')) || !*++p)
            return 0;
    if (!devmode || sscanf(p, " %ux%u@%u", &width, &height, &hz) != 3)
        return 0;
    memcpy(devmode + 72, &fields, 4);
    memcpy(devmode + 172, &width, 4);
    memcpy(devmode + 176, &height, 4);
    memcpy(devmode + 184, &hz, 4);
    return 1;
}

/* --- FPS overlay and EtwFpsMonitor --- */
/* The window in front belongs to the process whose id FENVABEX_STUB_FOREGROUND_PID holds (unset:
 * no window in front); the window's handle is that id, and it exists while /proc shows the process
 * running. Its rectangle is FENVABEX_STUB_WINDOW_RECT, "left,top,right,bottom" (default empty). */

typedef struct { int32_t Left, Top, Right, Bottom; } RECT;

static struct { intptr_t hwnd; int index; int32_t value; } window_longs[32];
static int window_long_count;

intptr_t GetForegroundWindow(void)
{
    const char *v = getenv("FENVABEX_STUB_FOREGROUND_PID");
    int pid = v ? atoi(v) : 0;
    return pid > 0 && process_running(pid) ? pid : 0;
}

uint32_t GetWindowThreadProcessId(intptr_t hwnd, uint32_t *processId)
{
    /* On Linux a process's main thread id equals its process id. */
    if (processId) *processId = (uint32_t)hwnd;
    return (uint32_t)hwnd;
}

int GetWindowRect(intptr_t hwnd, RECT *rect)
{
    const char *v = getenv("FENVABEX_STUB_WINDOW_RECT");
    memset(rect, 0, sizeof *rect);
    if (v) sscanf(v, "%d,%d,%d,%d", &rect->Left, &rect->Top, &rect->Right, &rect->Bottom);
    return 1;
}

/* Window longs are kept per window and index: GetWindowLong reads back what SetWindowLong set (0 before). */
int32_t GetWindowLong(intptr_t hwnd, int index)
{
    for (int i = 0; i < window_long_count; i++)
        if (window_longs[i].hwnd == hwnd && window_longs[i].index == index) return window_longs[i].value;
    return 0;
}

int32_t SetWindowLong(intptr_t hwnd, int index, int32_t newLong)
{
    for (int i = 0; i < window_long_count; i++) {
        if (window_longs[i].hwnd == hwnd && window_longs[i].index == index) {
            int32_t previous = window_longs[i].value;
            window_longs[i].value = newLong;
            return previous;
        }
    }
    if (window_long_count < 32) {
        window_longs[window_long_count].hwnd = hwnd;
        window_longs[window_long_count].index = index;
        window_longs[window_long_count++].value = newLong;
    }
    return 0;
}

int ReleaseCapture(void)
{
    return 1;
}

/* No Windows message loop is here (the overlay sends WM_NCLBUTTONDOWN to start a window move). */
intptr_t SendMessage(intptr_t hwnd, int msg, int wParam, int lParam)
{
    return 0;
}

/* --- Program start --- */

/* SetProcessDPIAware: Windows' plain success answer; X11 does no DPI scaling of its own. */
int SetProcessDPIAware(void) { return 1; }
