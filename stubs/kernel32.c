/* Stand-in for kernel32.dll: the entry points FenvaBex calls, answered from this Linux machine
 * (/proc, /sys, sched_*affinity). A process handle is the process id. */
#define _GNU_SOURCE
#include <errno.h>
#include <sched.h>
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <dirent.h>
#include <unistd.h>

/* --- Optimizer --- */

static int win_error(int e) { return e == EPERM ? 5 /* ERROR_ACCESS_DENIED */ : 87 /* ERROR_INVALID_PARAMETER */; }

void *OpenProcess(uint32_t access, int inherit, uint32_t pid)
{
    (void)access; (void)inherit;
    if (pid == 0 || (kill((pid_t)pid, 0) != 0 && errno == ESRCH)) { errno = 87; return NULL; }
    errno = 0;
    return (void *)(uintptr_t)pid;
}

int CloseHandle(void *handle) { (void)handle; errno = 0; return 1; }

static uint64_t online_mask(void)
{
    long n = sysconf(_SC_NPROCESSORS_ONLN);
    return n >= 64 ? ~0ULL : (1ULL << n) - 1;
}

int GetProcessAffinityMask(void *process, uintptr_t *processMask, uintptr_t *systemMask)
{
    cpu_set_t set;
    if (sched_getaffinity((pid_t)(uintptr_t)process, sizeof set, &set) != 0) { errno = win_error(errno); return 0; }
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
    pid_t pid = (pid_t)(uintptr_t)process;
    cpu_set_t set;
    CPU_ZERO(&set);
    for (int cpu = 0; cpu < 64; cpu++)
        if (processMask & (1ULL << cpu)) CPU_SET(cpu, &set);
    if (processMask == 0 || (processMask & ~online_mask()) != 0) { errno = 87; return 0; }

    char path[64];
    snprintf(path, sizeof path, "/proc/%d/task", (int)pid);
    DIR *tasks = opendir(path);
    if (!tasks) { errno = 87; return 0; }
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
    if (relationship != 0) { errno = 87; return 0; }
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
    if (count == 0) { errno = 87; return 0; }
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

typedef struct {
    uint32_t dwLength, dwMemoryLoad;
    uint64_t ullTotalPhys, ullAvailPhys, ullTotalPageFile, ullAvailPageFile, ullTotalVirtual, ullAvailVirtual, ullAvailExtendedVirtual;
} MEMORYSTATUSEX;

static uint64_t meminfo_kb(const char *name)
{
    FILE *f = fopen("/proc/meminfo", "r");
    char key[64];
    unsigned long long value, found = 0;
    if (!f) return 0;
    while (fscanf(f, "%63s %llu kB\n", key, &value) == 2)
        if (strncmp(key, name, strlen(name)) == 0 && key[strlen(name)] == ':') { found = value; break; }
    fclose(f);
    return found;
}

/* Available memory is MemAvailable (free plus reclaimable cache, as Windows counts its standby list);
 * the page file is RAM plus swap; the virtual space is the 128 TiB user half of x86-64. */
int GlobalMemoryStatusEx(MEMORYSTATUSEX *status)
{
    if (!status || status->dwLength != sizeof *status) { errno = 87; return 0; }
    uint64_t total = meminfo_kb("MemTotal") * 1024, avail = meminfo_kb("MemAvailable") * 1024;
    status->ullTotalPhys = total;
    status->ullAvailPhys = avail;
    status->dwMemoryLoad = total ? (uint32_t)((total - avail) * 100 / total) : 0;
    status->ullTotalPageFile = total + meminfo_kb("SwapTotal") * 1024;
    status->ullAvailPageFile = avail + meminfo_kb("SwapFree") * 1024;
    status->ullTotalVirtual = 1ULL << 47;
    unsigned long long vmsize = 0;
    FILE *statm = fopen("/proc/self/statm", "r");
    if (statm) { if (fscanf(statm, "%llu", &vmsize) != 1) vmsize = 0; fclose(statm); }
    status->ullAvailVirtual = status->ullTotalVirtual - vmsize * (uint64_t)sysconf(_SC_PAGESIZE);
    status->ullAvailExtendedVirtual = 0;
    errno = 0;
    return 1;
}
