/* Stand-in for advapi32.dll (Windows event tracing, ETW) under Mono on Linux.
 * The trace session calls answer with Windows' plain success. ProcessTrace delivers one DXGI
 * Present event (id 42) per frame for the process whose id FENVABEX_STUB_FOREGROUND_PID holds, while
 * /proc shows it running, at FENVABEX_STUB_FPS frames per second (default 60), until CloseTrace.
 * Both settings are read on every frame. TimeStamp is left 0, so the reader uses its own clock.
 * Structures match those declared in Helpers/EtwFpsMonitor.cs on x86-64.
 * Token privileges follow this machine: root holds them all, other users none. */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "process.h"
#include <time.h>
#include <unistd.h>

/* --- FPS overlay and EtwFpsMonitor --- */

typedef struct { uint32_t Data1; uint16_t Data2, Data3; uint8_t Data4[8]; } GUID;

typedef struct {
    uint16_t Id; uint8_t Version, Channel, Level, Opcode; uint16_t Task; uint64_t Keyword;
} EVENT_DESCRIPTOR;

typedef struct {
    uint16_t Size, HeaderType, Flags, EventProperty;
    uint32_t ThreadId, ProcessId;
    int64_t TimeStamp;
    GUID ProviderId;
    EVENT_DESCRIPTOR EventDescriptor;
    uint64_t ProcessorTime;
    GUID ActivityId;
} EVENT_HEADER;

typedef struct {
    EVENT_HEADER EventHeader;
    uint16_t ProcessorNumber; uint8_t Alignment, LoggerId; /* ETW_BUFFER_CONTEXT */
    uint16_t ExtendedDataCount, UserDataLength;
    void *ExtendedData, *UserData, *UserContext;
} EVENT_RECORD;

typedef void (*EVENT_RECORD_CALLBACK)(EVENT_RECORD *record);

typedef struct {
    uint16_t *LogFileName, *LoggerName;
    int64_t CurrentTime;
    uint32_t BuffersRead, ProcessTraceMode;
    uint8_t CurrentEvent[88];   /* EVENT_TRACE */
    uint8_t LogfileHeader[280]; /* TRACE_LOGFILE_HEADER */
    void *BufferCallback;
    uint32_t BufferSize, Filled, EventsLost;
    EVENT_RECORD_CALLBACK EventRecordCallback;
    uint32_t IsKernelTrace;
    void *Context;
} EVENT_TRACE_LOGFILEW;

#define ERROR_INVALID_HANDLE 6
#define INVALID_PROCESSTRACE_HANDLE UINT64_MAX
#define MAX_TRACES 64

/* Microsoft-Windows-DXGI, CA11C036-0102-4A2D-A6AD-F03CFED5D3C9 */
static const GUID DxgiProvider = { 0xCA11C036, 0x0102, 0x4A2D, { 0xA6, 0xAD, 0xF0, 0x3C, 0xFE, 0xD5, 0xD3, 0xC9 } };

static EVENT_RECORD_CALLBACK trace_callbacks[MAX_TRACES];
static volatile int trace_open[MAX_TRACES];
static int next_trace;

static int env_int(const char *name, int fallback)
{
    const char *v = getenv(name);
    int n = v ? atoi(v) : 0;
    return n > 0 ? n : fallback;
}


static int trace_slot(uint64_t handle)
{
    return handle >= 1 && handle <= MAX_TRACES ? (int)handle - 1 : -1;
}

uint32_t StartTraceW(uint64_t *sessionHandle, const uint16_t *sessionName, void *properties)
{
    *sessionHandle = 1;
    return 0;
}

uint32_t ControlTraceW(uint64_t sessionHandle, const uint16_t *sessionName, void *properties, uint32_t controlCode)
{
    return 0;
}

uint32_t EnableTraceEx2(uint64_t traceHandle, const GUID *providerId, uint32_t controlCode, uint8_t level,
                        uint64_t matchAnyKeyword, uint64_t matchAllKeyword, uint32_t timeout, void *enableParameters)
{
    return 0;
}

uint64_t OpenTraceW(EVENT_TRACE_LOGFILEW *logFile)
{
    if (!logFile->EventRecordCallback) return INVALID_PROCESSTRACE_HANDLE;
    int slot = __sync_fetch_and_add(&next_trace, 1) % MAX_TRACES;
    trace_callbacks[slot] = logFile->EventRecordCallback;
    trace_open[slot] = 1;
    return (uint64_t)slot + 1;
}

uint32_t CloseTrace(uint64_t traceHandle)
{
    int slot = trace_slot(traceHandle);
    if (slot < 0) return ERROR_INVALID_HANDLE;
    trace_open[slot] = 0;
    return 0;
}

uint32_t ProcessTrace(const uint64_t *handleArray, uint32_t handleCount, void *startTime, void *endTime)
{
    struct timespec next;
    clock_gettime(CLOCK_MONOTONIC, &next);
    for (;;) {
        int open = 0;
        int pid = env_int("FENVABEX_STUB_FOREGROUND_PID", 0);
        int running = pid > 0 && process_running(pid);
        for (uint32_t i = 0; i < handleCount; i++) {
            int slot = trace_slot(handleArray[i]);
            if (slot < 0 || !trace_open[slot]) continue;
            open = 1;
            if (!running) continue;
            EVENT_RECORD record;
            memset(&record, 0, sizeof record);
            record.EventHeader.Size = sizeof(EVENT_HEADER);
            record.EventHeader.ThreadId = (uint32_t)pid;
            record.EventHeader.ProcessId = (uint32_t)pid;
            record.EventHeader.ProviderId = DxgiProvider;
            record.EventHeader.EventDescriptor.Id = 42; /* Present_Start */
            record.EventHeader.EventDescriptor.Level = 4;
            trace_callbacks[slot](&record);
        }
        if (!open) return 0;

        /* Absolute deadlines keep the average rate exact; a late frame restarts the schedule. */
        long period = 1000000000L / env_int("FENVABEX_STUB_FPS", 60);
        struct timespec now;
        clock_gettime(CLOCK_MONOTONIC, &now);
        next.tv_nsec += period;
        next.tv_sec += next.tv_nsec / 1000000000L;
        next.tv_nsec %= 1000000000L;
        if ((now.tv_sec - next.tv_sec) * 1000000000L + (now.tv_nsec - next.tv_nsec) > period) next = now;
        clock_nanosleep(CLOCK_MONOTONIC, TIMER_ABSTIME, &next, NULL);
    }
}

/* --- Optimizer --- */

int OpenProcessToken(void *process, uint32_t access, void **token)
{
    (void)access;
    *token = process;
    errno = 0;
    return 1;
}

/* Windows' fixed LUID of the one privilege the program looks up. */
int LookupPrivilegeValueW(const uint16_t *system, const uint16_t *name, int64_t *luid)
{
    static const char known[] = "SeProfileSingleProcessPrivilege";
    (void)system;
    for (int i = 0; ; i++) {
        if (name[i] != (uint16_t)known[i]) { errno = 1313; /* ERROR_NO_SUCH_PRIVILEGE */ return 0; }
        if (!known[i]) break;
    }
    *luid = 13;
    errno = 0;
    return 1;
}

/* Succeeds; the last error says ERROR_NOT_ALL_ASSIGNED when the token (a non-root user) lacks the privilege. */
int AdjustTokenPrivileges(void *token, int disableAll, void *newState, uint32_t length, void *previous, uint32_t *returned)
{
    (void)token; (void)disableAll; (void)newState; (void)length; (void)previous; (void)returned;
    errno = geteuid() == 0 ? 0 : 1300;
    return 1;
}
