/* Stand-in for user32.dll under Mono on Linux. Windows' windowing is not here: a value Linux cannot
 * tell comes from a setting (an environment variable, read at each call), otherwise the answer is
 * Windows' plain success. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* --- FPS overlay and EtwFpsMonitor --- */
/* The window in front belongs to the process whose id FENVABEX_STUB_FOREGROUND_PID holds (unset:
 * no window in front); the window's handle is that id, and it exists while /proc shows the process
 * running. Its rectangle is FENVABEX_STUB_WINDOW_RECT, "left,top,right,bottom" (default empty). */

typedef struct { int32_t Left, Top, Right, Bottom; } RECT;

static struct { intptr_t hwnd; int index; int32_t value; } window_longs[32];
static int window_long_count;

static int process_running(int pid)
{
    char path[32], line[512];
    snprintf(path, sizeof path, "/proc/%d/stat", pid);
    FILE *f = fopen(path, "r");
    if (!f) return 0;
    size_t n = fread(line, 1, sizeof line - 1, f);
    fclose(f);
    line[n] = 0;
    char *end = strrchr(line, ')');
    return end && end[1] == ' ' && end[2] != 'Z';
}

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
