/* Stand-in for ntdll.dll: NtSetSystemInformation's standby-list purge (SystemMemoryListInformation,
 * MemoryPurgeStandbyList) drops Linux's clean page cache through /proc/sys/vm/drop_caches when this
 * process may write it, and otherwise answers Windows' plain success; non-root gets STATUS_PRIVILEGE_NOT_HELD. */
#include <stdint.h>
#include <stdio.h>
#include <unistd.h>

/* --- Optimizer --- */

int32_t NtSetSystemInformation(int32_t infoClass, void *info, uint32_t length)
{
    if (infoClass != 80 || length < 4 || *(int32_t *)info != 4)
        return (int32_t)0xC0000003; /* STATUS_INVALID_INFO_CLASS */
    if (geteuid() != 0)
        return (int32_t)0xC0000061; /* STATUS_PRIVILEGE_NOT_HELD */
    FILE *f = fopen("/proc/sys/vm/drop_caches", "w");
    if (f) { fputs("1", f); fclose(f); }
    return 0;
}
