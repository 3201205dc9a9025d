/* Stand-in for kernel32.dll (the Windows base API) under Mono on Linux: libkernel32.so answers
 * [DllImport("kernel32.dll")]. Called entry points only; each answers from /proc or /sys where Linux can
 * tell, otherwise with Windows' plain success answer. Mono's own System.dll probes "Kernel32"
 * (libKernel32.so), which this lowercase library does not answer. */
#define _GNU_SOURCE
#include <dirent.h>
#include <sched.h>
#include <signal.h>
#include <unistd.h>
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

/* --- Optimizer --- */
/* A process handle is the one OpenProcess above gives: the process id times four. */

static int win_error(int e) { return e == EPERM ? 5 /* ERROR_ACCESS_DENIED */ : ERROR_INVALID_PARAMETER; }

static uint64_t online_mask(void)
{
    long n = sysconf(_SC_NPROCESSORS_ONLN);
    return n >= 64 ? ~0ULL : (1ULL << n) - 1;
}

int GetProcessAffinityMask(void *process, uintptr_t *processMask, uintptr_t *systemMask)
{
    cpu_set_t set;
    if (sched_getaffinity((pid_t)((uintptr_t)process >> 2), sizeof set, &set) != 0) { errno = win_error(errno); return 0; }
    uint64_t mask = 0;
    for (int cpu = 0; cpu < 64; cpu++)
        if (CPU_ISSET(cpu, &set)) mask |= 1ULL << cpu;
    *processMask = (uintptr_t)mask;
    *systemMask = (uintptr_t)online_mask();
    errno = 0;
    return 1;
}

/* Windows' process affinity covers every thread, so each task of the process gets it. */
int SetProcessAffinityMask(void *process, uintptr_t processMask)
{
    pid_t pid = (pid_t)((uintptr_t)process >> 2);
    cpu_set_t set;
    CPU_ZERO(&set);
    for (int cpu = 0; cpu < 64; cpu++)
        if (processMask & (1ULL << cpu)) CPU_SET(cpu, &set);
    if (processMask == 0 || (processMask & ~online_mask()) != 0) { errno = ERROR_INVALID_PARAMETER; return 0; }

    char path[64];
    snprintf(path, sizeof path, "/proc/%d/task", (int)pid);
    DIR *tasks = opendir(path);
    if (!tasks) { errno = ERROR_INVALID_PARAMETER; return 0; }
    int ok = 1, err = 0;
    struct dirent *task;
    while ((task = readdir(tasks)) != NULL) {
        if (task->d_name[0] == '.') continue;
        if (sched_setaffinity((pid_t)atoi(task->d_name), sizeof set, &set) != 0 && errno != ESRCH) { ok = 0; err = errno; }
    }
    closedir(tasks);
    errno = ok ? 0 : win_error(err);
    return ok;
}

static int read_line(const char *path, char *buf, size_t size)
{
    FILE *f = fopen(path, "r");
    if (!f) return 0;
    int ok = fgets(buf, (int)size, f) != NULL;
    fclose(f);
    return ok;
}

/* Whether cpu is in a kernel cpu list such as "0-3,8". */
static int in_cpu_list(const char *list, int cpu)
{
    for (const char *p = list; *p; ) {
        char *end;
        long lo = strtol(p, &end, 10), hi = lo;
        if (end == p) break;
        if (*end == '-') hi = strtol(end + 1, &end, 10);
        if (cpu >= lo && cpu <= hi) return 1;
        p = *end == ',' ? end + 1 : end;
        if (*p == '\n') break;
    }
    return 0;
}

/* RelationProcessorCore only: one 48-byte entry per core, from the cores' thread sibling masks.
 * On a hybrid CPU the kernel lists the E-cores in /sys/devices/cpu_atom/cpus: they get efficiency
 * class 0 and the others 1, as Windows ranks them. */
int GetLogicalProcessorInformationEx(int relationship, unsigned char *buffer, uint32_t *length)
{
    if (relationship != 0) { errno = ERROR_INVALID_PARAMETER; return 0; }
    char atom[256] = "", line[256], path[128];
    int hybrid = read_line("/sys/devices/cpu_atom/cpus", atom, sizeof atom);
    uint64_t cores[64];
    int count = 0;
    for (int cpu = 0; cpu < 64; cpu++) {
        snprintf(path, sizeof path, "/sys/devices/system/cpu/cpu%d/topology/thread_siblings", cpu);
        if (!read_line(path, line, sizeof line)) continue;
        char hex[256];
        size_t n = 0;
        for (char *c = line; *c && *c != '\n' && n < sizeof hex - 1; c++)
            if (*c != ',') hex[n++] = *c;
        hex[n] = 0;
        uint64_t mask = strtoull(n > 16 ? hex + n - 16 : hex, NULL, 16);
        int seen = 0;
        for (int i = 0; i < count; i++) seen |= cores[i] == mask;
        if (!seen && mask) cores[count++] = mask;
    }
    uint32_t needed = (uint32_t)count * 48;
    if (count == 0) { errno = ERROR_INVALID_PARAMETER; return 0; }
    if (!buffer || *length < needed) { *length = needed; errno = 122; /* ERROR_INSUFFICIENT_BUFFER */ return 0; }
    memset(buffer, 0, needed);
    for (int i = 0; i < count; i++) {
        unsigned char *e = buffer + i * 48;
        uint32_t size = 48;
        memcpy(e + 4, &size, 4);
        e[8] = __builtin_popcountll(cores[i]) > 1;                  /* Flags: LTP_PC_SMT */
        e[9] = hybrid ? !in_cpu_list(atom, __builtin_ctzll(cores[i])) : 0; /* EfficiencyClass */
        e[30] = 1;                                                  /* GroupCount */
        memcpy(e + 32, &cores[i], 8);                               /* GroupMask[0].Mask, group 0 */
    }
    *length = needed;
    errno = 0;
    return 1;
}
