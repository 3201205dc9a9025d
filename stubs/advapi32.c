/* Stand-in for advapi32.dll: the entry points FenvaBex calls. Privileges follow this machine: root holds
 * them all, other users none. */
#include <errno.h>
#include <stdint.h>
#include <unistd.h>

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
