/* Shared by the stand-ins in this folder (not a stand-in itself). */
#include <stdio.h>
#include <string.h>

/* True while /proc shows the process and it has not exited (a zombie has). */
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
