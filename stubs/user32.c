/* Stand-in for user32.dll (Windows' window and display API) under Mono on Linux: libuser32.so answers
 * [DllImport("user32.dll")]. Called entry points only. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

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
