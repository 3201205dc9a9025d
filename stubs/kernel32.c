/* Stand-in for kernel32.dll (the Windows base API) under Mono on Linux: libkernel32.so answers
 * [DllImport("kernel32.dll")]. Called entry points only; each answers from /proc or /sys where Linux can
 * tell, otherwise with Windows' plain success answer. Mono's own System.dll probes "Kernel32"
 * (libKernel32.so), which this lowercase library does not answer. */
#include <errno.h>
#include <sys/wait.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* --- HardwareDetector --- */

/* Reads "Key: value" (a number of kB for the keys used here) from a /proc file; 0 when missing. */
static uint64_t proc_value(const char *path, const char *key)
{
    char line[256];
    uint64_t value = 0;
    size_t n = strlen(key);
    FILE *f = fopen(path, "r");
    if (!f)
        return 0;
    while (fgets(line, sizeof line, f))
        if (strncmp(line, key, n) == 0 && line[n] == ':') {
            value = strtoull(line + n + 1, NULL, 10);
            break;
        }
    fclose(f);
    return value;
}

typedef struct {
    uint32_t dwLength, dwMemoryLoad;
    uint64_t ullTotalPhys, ullAvailPhys, ullTotalPageFile, ullAvailPageFile;
    uint64_t ullTotalVirtual, ullAvailVirtual, ullAvailExtendedVirtual;
} MEMORYSTATUSEX;

/* Memory from /proc/meminfo; the page file (Windows' commit limit) is RAM plus swap, the virtual space
 * that of a 64-bit Windows process less this process's size. */
int GlobalMemoryStatusEx(MEMORYSTATUSEX *s)
{
    uint64_t total = proc_value("/proc/meminfo", "MemTotal") * 1024;
    uint64_t avail = proc_value("/proc/meminfo", "MemAvailable") * 1024;
    if (!s || total == 0)
        return 0;
    s->ullTotalPhys = total;
    s->ullAvailPhys = avail;
    s->dwMemoryLoad = (uint32_t)((total - avail) * 100 / total);
    s->ullTotalPageFile = total + proc_value("/proc/meminfo", "SwapTotal") * 1024;
    s->ullAvailPageFile = avail + proc_value("/proc/meminfo", "SwapFree") * 1024;
    s->ullTotalVirtual = 0x7FFFFFFE0000ULL;
    s->ullAvailVirtual = s->ullTotalVirtual - proc_value("/proc/self/status", "VmSize") * 1024;
    s->ullAvailExtendedVirtual = 0;
    return 1;
}

/* Only the 'RSMB' provider (raw SMBIOS): the structure table of /sys/firmware/dmi/tables/DMI (or of the
 * file named by KERNEL32_SMBIOS_TABLE) behind RawSMBIOSData's 8-byte header. No readable table answers 0,
 * as Windows does without SMBIOS. Returns the size needed; copies only when the buffer is big enough. */
uint32_t GetSystemFirmwareTable(uint32_t provider, uint32_t id, void *buffer, uint32_t size)
{
    const char *path = getenv("KERNEL32_SMBIOS_TABLE");
    unsigned char entry[32] = {0}, *out = buffer;
    uint32_t need = 0;
    long length;
    FILE *f;
    (void)id;
    if (provider != 0x52534D42)
        return 0;
    if (!(f = fopen(path && *path ? path : "/sys/firmware/dmi/tables/DMI", "rb")))
        return 0;
    if (fseek(f, 0, SEEK_END) == 0 && (length = ftell(f)) > 0 && fseek(f, 0, SEEK_SET) == 0) {
        need = 8 + (uint32_t)length;
        if (out && size >= need && fread(out + 8, 1, (size_t)length, f) == (size_t)length) {
            /* Version from the entry point: "_SM3_" keeps it at bytes 7-9, "_SM_" at bytes 6-7. */
            FILE *e = fopen("/sys/firmware/dmi/tables/smbios_entry_point", "rb");
            if (e) {
                if (fread(entry, 1, sizeof entry, e)) {}
                fclose(e);
            }
            int v3 = memcmp(entry, "_SM3_", 5) == 0, v2 = memcmp(entry, "_SM_", 4) == 0;
            out[0] = 0;
            out[1] = v3 ? entry[7] : v2 ? entry[6] : 0;
            out[2] = v3 ? entry[8] : v2 ? entry[7] : 0;
            out[3] = v3 ? entry[9] : 0;
            uint32_t table_length = (uint32_t)length;
            memcpy(out + 4, &table_length, 4);
        }
    }
    fclose(f);
    return need;
}

/* --- FPS overlay and EtwFpsMonitor --- */
/* A process handle is its id times four; it holds nothing, so CloseHandle has nothing to free. */

#define ERROR_INVALID_PARAMETER 87
#define STILL_ACTIVE 259

/* Reads /proc/<pid>/stat: 0 if the process is gone, else its state letter; a zombie's exit code
 * (field 52, since Linux 3.5) goes to *exitCode. */
static char read_process_state(int pid, uint32_t *exitCode)
{
    char path[32], line[2048];
    snprintf(path, sizeof path, "/proc/%d/stat", pid);
    FILE *f = fopen(path, "r");
    if (!f) return 0;
    size_t n = fread(line, 1, sizeof line - 1, f);
    fclose(f);
    line[n] = 0;
    char *p = strrchr(line, ')');
    if (!p || p[1] != ' ') return 0;
    char state = p[2], *save = NULL;
    int field = 3;
    for (char *tok = strtok_r(p + 2, " ", &save); tok; tok = strtok_r(NULL, " ", &save), field++) {
        if (field == 52) {
            int status = atoi(tok);
            *exitCode = WIFEXITED(status) ? WEXITSTATUS(status) : WTERMSIG(status);
        }
    }
    return state;
}

void *OpenProcess(uint32_t desiredAccess, int inheritHandle, uint32_t processId)
{
    uint32_t code;
    if (processId == 0 || !read_process_state((int)processId, &code)) {
        errno = ERROR_INVALID_PARAMETER;
        return NULL;
    }
    return (void *)((uintptr_t)processId << 2);
}

int GetExitCodeProcess(void *process, uint32_t *exitCode)
{
    uint32_t code = 0;
    char state = read_process_state((int)((uintptr_t)process >> 2), &code);
    *exitCode = state && state != 'Z' ? STILL_ACTIVE : code;
    return 1;
}

int CloseHandle(void *object)
{
    return 1;
}
