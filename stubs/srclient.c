/* Stand-in for srclient.dll (System Restore): SRSetRestorePointW answers Windows' plain success with a
 * new sequence number per restore point. Linux has no System Protection setting: SRCLIENT_PROTECTION=off
 * stands for it being turned off (ERROR_SERVICE_DISABLED); the default is on. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

/* --- Optimizer --- */

#pragma pack(push, 1)
typedef struct { uint32_t dwEventType, dwRestorePtType; int64_t llSequenceNumber; uint16_t szDescription[256]; } RESTOREPOINTINFOW;
typedef struct { uint32_t nStatus; int64_t llSequenceNumber; } STATEMGRSTATUS;
#pragma pack(pop)

int SRSetRestorePointW(RESTOREPOINTINFOW *info, STATEMGRSTATUS *status)
{
    static int64_t sequence;
    const char *protection = getenv("SRCLIENT_PROTECTION");
    if (protection && strcmp(protection, "off") == 0) {
        status->nStatus = 1058;
        status->llSequenceNumber = 0;
        return 0;
    }
    status->nStatus = 0;
    status->llSequenceNumber = info->dwEventType == 100 ? ++sequence : info->llSequenceNumber;
    return 1;
}
