/* Stand-in for kernel32.dll under Mono on Linux. Answers from /proc where Linux can tell,
 * otherwise with Windows' plain success answer. */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>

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
