/*
 * Stand-in for the DXP engine library and its kernel driver, which cannot run here.
 * It keeps in memory what the calls set and hands it back; it sees no traffic and detects nothing
 * itself, and it always refuses the licence. Built with `cc -shared -fPIC` into libdxpengine.so
 * (dxpengine.targets), and loaded exactly as a caller loads the real engine. Each export is named
 * after its PFN_ delegate in src/; status 0 is success, -1 a failure that changes nothing.
 * Only the structs whose fields it reads or writes are declared, in the layouts of the C# side.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define OK 0
#define FAIL (-1)

#pragma pack(push, 1)
typedef struct {
    int32_t Mode;
    uint8_t Direction, bIpV4, IpAddr[16];
    uint16_t Port;
    uint8_t Protocol;
    uint16_t wProcessPath[260];
    uint8_t cDomainPattern[260];
} DXP_BLOCK_RULE;

typedef struct {
    DXP_BLOCK_RULE Rule;
    int32_t Detector, AlertKind;
    uint32_t ProcessId;
    uint64_t AccumulatedBytes, ThresholdBytes;
    int64_t CreatedTimestamp;
    uint8_t cThreatTag[64];
    int64_t Id;
} DXP_BLOCK_RULE_EX;

typedef struct {
    int64_t Timestamp;
    int32_t Level, Action, Mode, Detector, AlertKind;
    uint8_t Direction, RemoveReason, bIpV4, IpAddr[16];
    uint16_t Port;
    uint8_t Protocol;
    uint32_t ProcessId;
    uint16_t wProcessPath[260];
    uint8_t cDomainPattern[260];
    uint64_t AccumulatedBytes, ThresholdBytes;
    uint8_t cThreatTag[64];
} DXP_BLOCK_RULE_LOG;

typedef struct {
    int64_t Timestamp;
    int32_t Detector, AlertKind;
    uint8_t Direction, Protocol, bIpV4, IpAddr[16];
    uint16_t Port;
    uint32_t ProcessId;
    uint16_t wProcessPath[260];
    uint8_t cDomainPattern[260];
    uint8_t cThreatTag[64];
    uint64_t AccumulatedBytes, ThresholdBytes;
} DXP_BLOCK_RULE_MSG;
#pragma pack(pop)

typedef struct {
    uint8_t bExpired;
    uint16_t LicenseYear, LicenseMonth, LicenseDay, LicenseHour;
    uint8_t bPolicyKey, bMaKIf, bMaPIf, bMaCoK, bNetworkMonPolicy, bDynBlockPolicy;
    uint8_t bNetworkFiltering, bDxpDb;
    uint64_t TxMonitorFlags, RxMonitorFlags;
    int32_t LicenseSource, LicenseServerResult;
    uint8_t bLicenseKeySet, bSystemClockRolledBack;
} DXP_ENGINE_STATUS;

typedef struct {
    int32_t Kind;
    uint8_t Direction;
    uint16_t wPattern[260];
    uint8_t bHasRemoteIp, bIpV4, IpAddr[16], PrefixLen;
    int64_t Id;
} DXP_EXCLUSION_ENTRY;

typedef struct {
    uint32_t MonitorFlags;
    uint32_t ProcessTxAlertMbShort, ProcessTxBlockMbShort, RemoteTxAlertMbShort, RemoteTxBlockMbShort;
    uint32_t ProcessTxAlertMbLong, ProcessTxBlockMbLong, RemoteTxAlertMbLong, RemoteTxBlockMbLong;
    uint32_t PersistenceBucketThreshold;
    uint8_t bMonitorAcceptedSessionTx;
} DXP_TX_SETTINGS;

typedef struct {
    uint32_t MonitorFlags, PortScanAlertUniquePorts, PortScanBlockUniquePorts;
} DXP_RX_SETTINGS;

enum { DCC_None, DCC_NetworkFilteringOn, DCC_NetworkFilteringOff, DCC_NetworkFilteringQuery,
       DCC_OperationModeSet, DCC_OperationModeQuery, DCC_TxSettingsSet, DCC_TxSettingsQuery,
       DCC_RxSettingsSet, DCC_RxSettingsQuery, DCC_TrackerReset, DCC_MAX };
enum { ACTION_ADD = 1, ACTION_REMOVE };
enum { REASON_NONE, REASON_REMOVE, REASON_REMOVE_ALL };
enum { LOG_BLOCK_RULE = 5 };

/* The tables of records; DxpStubFeed takes the codes T_RXTX to T_AUDIT in its Table argument. */
enum { T_RXTX = 1, T_SESSION, T_DPI, T_LOG, T_RX_TRACKER, T_TX_TRACKER, T_AUDIT, T_RULE, T_EXCLUSION };

/* What a Ready or remove call matches records on, beside their table. */
enum { M_TYPE = 1, M_DIR = 2, M_IDENT = 4, M_KEY = 8 };

typedef struct {
    int table, mask, type, dir;
    const char *ident;
    const void *key;
} FILTER;

typedef struct REC {
    struct REC *next;
    int table, type, dir;
    int64_t id;
    char ident[260];
    unsigned char key[12];
    uint32_t size;
    unsigned char data[];
} REC;

typedef struct TXN {
    struct TXN *next;
    uint64_t id;
    int table;
    uint32_t count;
    REC **recs;
} TXN;

static REC *records;
static TXN *transactions;
static uint64_t next_transaction = 1;
static int64_t next_rule_id = 1, next_exclusion_id = 1;
static intptr_t attached, next_handle = 0x1000;
static void (*callback)(void *, void *);
static void *callback_context;
static int running = 1, filtering, operation_mode, key_given;
static DXP_TX_SETTINGS tx_settings = { 0, 100, 1000, 50, 500, 500, 2000, 200, 1000, 20, 0 };  /* DXP_TX_DEFAULT */
static DXP_RX_SETTINGS rx_settings = { 3, 20, 50 };  /* RX_MONITOR_FLAG.ALL and DXP_RX_DEFAULT */

static int64_t filetime_now(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_REALTIME, &ts);
    return ((int64_t)ts.tv_sec + 11644473600LL) * 10000000LL + ts.tv_nsec / 100;
}

static int bad(intptr_t h) { return !attached || h != attached; }

static REC *add_record(int table, int type, int dir, const void *data, uint32_t size)
{
    REC *r = calloc(1, sizeof(REC) + size), **tail = &records;
    r->table = table; r->type = type; r->dir = dir; r->size = size;
    memcpy(r->data, data, size);
    while (*tail) tail = &(*tail)->next;
    return *tail = r;
}

static int matches(const REC *r, const FILTER *f)
{
    return r->table == f->table && (!(f->mask & M_TYPE) || r->type == f->type) && (!(f->mask & M_DIR) || r->dir == f->dir)
        && (!(f->mask & M_IDENT) || !strncmp(r->ident, f->ident ? f->ident : "", sizeof r->ident - 1))
        && (!(f->mask & M_KEY) || !memcmp(r->key, f->key, sizeof r->key));
}

static int ready(intptr_t h, FILTER f, uint64_t *pTransaction, uint32_t *pCount)
{
    if (bad(h) || !pTransaction || !pCount || (f.mask & M_KEY && !f.key)) return FAIL;
    TXN *t = calloc(1, sizeof(TXN));
    for (REC *r = records; r; r = r->next)
        if (matches(r, &f)) {
            t->recs = realloc(t->recs, (t->count + 1) * sizeof(REC *));
            t->recs[t->count] = malloc(sizeof(REC) + r->size);
            memcpy(t->recs[t->count++], r, sizeof(REC) + r->size);
        }
    t->id = next_transaction++; t->table = f.table; t->next = transactions; transactions = t;
    *pTransaction = t->id; *pCount = t->count;
    return OK;
}

/* Copies entry Index of a snapshot; cb is checked only where exact is set. */
static int query(intptr_t h, uint64_t id, uint32_t index, int table, void *out, uint32_t cb, int exact)
{
    if (bad(h) || !out) return FAIL;
    for (TXN *t = transactions; t; t = t->next)
        if (t->id == id) {
            if (t->table != table || index >= t->count || (exact && cb != t->recs[index]->size)) return FAIL;
            memcpy(out, t->recs[index]->data, t->recs[index]->size);
            return OK;
        }
    return FAIL;
}

static int complete(intptr_t h, uint64_t id, int table)
{
    if (bad(h)) return FAIL;
    for (TXN **p = &transactions; *p; p = &(*p)->next)
        if ((*p)->id == id && (*p)->table == table) {
            TXN *t = *p;
            *p = t->next;
            for (uint32_t i = 0; i < t->count; i++) free(t->recs[i]);
            free(t->recs); free(t);
            return OK;
        }
    return FAIL;
}

/* Removes the records that match, or the one with Id id where id is not 0; hook sees each first. */
static int remove_records(FILTER f, int64_t id, REC *(*hook)(REC *, int), int reason)
{
    int removed = 0;
    for (REC **p = &records; *p;) {
        REC *r = *p;
        if (matches(r, &f) && (!id || r->id == id)) {
            if (hook) hook(r, reason);
            *p = r->next; free(r); removed++;
        } else p = &r->next;
    }
    return removed;
}

static REC *log_rule(REC *r, int reason)
{
    const DXP_BLOCK_RULE_EX *ex = (const DXP_BLOCK_RULE_EX *)r->data;
    DXP_BLOCK_RULE_LOG log = { 0 };
    log.Timestamp = filetime_now();
    log.Action = reason == REASON_NONE ? ACTION_ADD : ACTION_REMOVE;
    log.Mode = ex->Rule.Mode; log.Detector = ex->Detector; log.AlertKind = ex->AlertKind;
    log.Direction = ex->Rule.Direction; log.RemoveReason = (uint8_t)reason; log.bIpV4 = ex->Rule.bIpV4;
    memcpy(log.IpAddr, ex->Rule.IpAddr, 16);
    log.Port = ex->Rule.Port; log.Protocol = ex->Rule.Protocol; log.ProcessId = ex->ProcessId;
    memcpy(log.wProcessPath, ex->Rule.wProcessPath, sizeof log.wProcessPath);
    memcpy(log.cDomainPattern, ex->Rule.cDomainPattern, sizeof log.cDomainPattern);
    log.AccumulatedBytes = ex->AccumulatedBytes; log.ThresholdBytes = ex->ThresholdBytes;
    memcpy(log.cThreatTag, ex->cThreatTag, 64);
    return add_record(T_LOG, LOG_BLOCK_RULE, 0, &log, sizeof log);
}

/* ---- Connect ---- */

unsigned char DxpIsInstalled(void) { return 1; }

int DxpIsRunning(void) { return running; }

int DxpTerminate(int bTerminate)
{
    running = !bTerminate;
    return OK;
}

int DxpGetVersion(uint32_t *pMajor, uint32_t *pMinor, uint32_t *pPatch, uint32_t *pRevision)
{
    if (!pMajor || !pMinor || !pPatch || !pRevision) return FAIL;
    *pMajor = 0; *pMinor = 1; *pPatch = 0; *pRevision = 1;
    return OK;
}

int DxpAttach(intptr_t *phDxp, uint32_t Options, void (*pfnCallback)(void *, void *), void *pContext)
{
    (void)Options;
    if (!phDxp || attached) return FAIL;
    attached = *phDxp = next_handle++;
    callback = pfnCallback; callback_context = pContext;
    return OK;
}

void DxpDetach(intptr_t hDxp)
{
    if (bad(hDxp)) return;
    attached = 0; callback = NULL; callback_context = NULL;
}

/* ---- Status and licence ---- */

int DxpSetLicenseFile(const uint16_t *pwFilePath) { (void)pwFilePath; return FAIL; }

int DxpSetLicenseKey(const char *pcApiKey)
{
    if (pcApiKey) key_given = 1;   /* the key is kept as set, and the licence server never finds it */
    return FAIL;
}

int DxpEngineCheck(intptr_t hDxp, DXP_ENGINE_STATUS *pStatus)
{
    if (bad(hDxp) || !pStatus) return FAIL;
    memset(pStatus, 0, sizeof *pStatus);
    pStatus->bExpired = 1;
    pStatus->bNetworkFiltering = (uint8_t)filtering;
    pStatus->TxMonitorFlags = tx_settings.MonitorFlags;
    pStatus->RxMonitorFlags = rx_settings.MonitorFlags;
    pStatus->LicenseSource = 2;                         /* UNVERIFIED */
    pStatus->LicenseServerResult = key_given ? 3 : 0;   /* NOT_FOUND : NOT_CALLED */
    pStatus->bLicenseKeySet = (uint8_t)key_given;
    return OK;
}

/* ---- Commands ---- */

static int answer(const void *value, uint32_t size, void *pOut, uint32_t cbOut, uint32_t *pcbOut)
{
    if (!pOut || !pcbOut || cbOut != size) return FAIL;
    memcpy(pOut, value, size);
    *pcbOut = size;
    return OK;
}

static int take(void *value, uint32_t size, const void *pIn, uint32_t cbIn)
{
    if (!pIn || cbIn != size) return FAIL;
    memcpy(value, pIn, size);
    return OK;
}

int DxpCommand(intptr_t hDxp, int Code, const void *pIn, uint32_t cbIn, void *pOut, uint32_t cbOut, uint32_t *pcbOut)
{
    if (bad(hDxp)) return FAIL;
    switch (Code) {
    case DCC_NetworkFilteringOn: filtering = 1; return OK;
    case DCC_NetworkFilteringOff: filtering = 0; return OK;
    case DCC_NetworkFilteringQuery: return answer(&filtering, 4, pOut, cbOut, pcbOut);
    case DCC_OperationModeSet: return take(&operation_mode, 4, pIn, cbIn);
    case DCC_OperationModeQuery: return answer(&operation_mode, 4, pOut, cbOut, pcbOut);
    case DCC_TxSettingsSet: return take(&tx_settings, sizeof tx_settings, pIn, cbIn);
    case DCC_TxSettingsQuery: return answer(&tx_settings, sizeof tx_settings, pOut, cbOut, pcbOut);
    case DCC_RxSettingsSet: return take(&rx_settings, sizeof rx_settings, pIn, cbIn);
    case DCC_RxSettingsQuery: return answer(&rx_settings, sizeof rx_settings, pOut, cbOut, pcbOut);
    case DCC_TrackerReset:
        remove_records((FILTER){ T_RX_TRACKER }, 0, NULL, 0);
        remove_records((FILTER){ T_TX_TRACKER }, 0, NULL, 0);
        return OK;
    default: return FAIL;
    }
}

/* ---- Block rules ---- */

int DxpAddBlockRule(intptr_t hDxp, DXP_BLOCK_RULE_EX *pRuleEx)
{
    if (bad(hDxp) || !pRuleEx) return FAIL;
    pRuleEx->Id = next_rule_id++;
    REC *r = add_record(T_RULE, 0, 0, pRuleEx, sizeof *pRuleEx);
    r->id = pRuleEx->Id;
    const DXP_BLOCK_RULE_LOG *log = (const DXP_BLOCK_RULE_LOG *)log_rule(r, REASON_NONE)->data;
    if (callback) {
        DXP_BLOCK_RULE_MSG msg = { .Timestamp = log->Timestamp, .Detector = log->Detector,
            .AlertKind = log->AlertKind, .Direction = log->Direction, .Protocol = log->Protocol,
            .bIpV4 = log->bIpV4, .Port = log->Port, .ProcessId = log->ProcessId,
            .AccumulatedBytes = log->AccumulatedBytes, .ThresholdBytes = log->ThresholdBytes };
        memcpy(msg.IpAddr, log->IpAddr, 16);
        memcpy(msg.wProcessPath, log->wProcessPath, sizeof msg.wProcessPath);
        memcpy(msg.cDomainPattern, log->cDomainPattern, sizeof msg.cDomainPattern);
        memcpy(msg.cThreatTag, log->cThreatTag, 64);
        callback(&msg, callback_context);
    }
    return OK;
}

int DxpReadyBlockRuleList(intptr_t hDxp, uint64_t *pTransaction, uint32_t *pCount)
{
    return ready(hDxp, (FILTER){ T_RULE }, pTransaction, pCount);
}

int DxpQueryBlockRuleList(intptr_t hDxp, uint64_t Transaction, uint32_t Index, DXP_BLOCK_RULE_EX *pRuleEx)
{
    return query(hDxp, Transaction, Index, T_RULE, pRuleEx, 0, 0);
}

int DxpCompleteBlockRuleList(intptr_t hDxp, uint64_t Transaction) { return complete(hDxp, Transaction, T_RULE); }

int DxpRemoveBlockRule(intptr_t hDxp, int64_t Id)
{
    if (bad(hDxp) || !Id) return FAIL;
    return remove_records((FILTER){ T_RULE }, Id, log_rule, REASON_REMOVE) ? OK : FAIL;
}

int DxpRemoveAllBlockRules(intptr_t hDxp)
{
    if (bad(hDxp)) return FAIL;
    remove_records((FILTER){ T_RULE }, 0, log_rule, REASON_REMOVE_ALL);
    return OK;
}

/* ---- Logs ---- */

int DxpReadyLog(intptr_t hDxp, int Type, uint64_t *pTransaction, uint32_t *pCount)
{
    return ready(hDxp, (FILTER){ T_LOG, M_TYPE, Type }, pTransaction, pCount);
}

int DxpQueryLog(intptr_t hDxp, uint64_t Transaction, uint32_t Index, void *pLog, uint32_t cbLog)
{
    return query(hDxp, Transaction, Index, T_LOG, pLog, cbLog, 1);
}

int DxpCompleteLog(intptr_t hDxp, uint64_t Transaction) { return complete(hDxp, Transaction, T_LOG); }

/* ---- Exclusions ---- */

int DxpAddExclusion(intptr_t hDxp, DXP_EXCLUSION_ENTRY *pEntry)
{
    if (bad(hDxp) || !pEntry) return FAIL;
    pEntry->Id = next_exclusion_id++;
    add_record(T_EXCLUSION, pEntry->Kind, pEntry->Direction, pEntry, sizeof *pEntry)->id = pEntry->Id;
    return OK;
}

int DxpReadyExclusion(intptr_t hDxp, int Kind, uint8_t Direction, uint64_t *pTransaction, uint32_t *pCount)
{
    return ready(hDxp, (FILTER){ T_EXCLUSION, M_TYPE | M_DIR, Kind, Direction }, pTransaction, pCount);
}

int DxpQueryExclusion(intptr_t hDxp, uint64_t Transaction, uint32_t Index, DXP_EXCLUSION_ENTRY *pEntry)
{
    return query(hDxp, Transaction, Index, T_EXCLUSION, pEntry, 0, 0);
}

int DxpCompleteExclusion(intptr_t hDxp, uint64_t Transaction) { return complete(hDxp, Transaction, T_EXCLUSION); }

int DxpRemoveExclusion(intptr_t hDxp, int Kind, uint8_t Direction, int64_t EntryId)
{
    if (bad(hDxp) || !EntryId) return FAIL;
    return remove_records((FILTER){ T_EXCLUSION, M_TYPE | M_DIR, Kind, Direction }, EntryId, NULL, 0) ? OK : FAIL;
}

int DxpRemoveAllExclusion(intptr_t hDxp, int Kind, uint8_t Direction)
{
    if (bad(hDxp)) return FAIL;
    remove_records((FILTER){ T_EXCLUSION, M_TYPE | M_DIR, Kind, Direction }, 0, NULL, 0);
    return OK;
}

/* ---- Recorded data ---- */

/*
 * The stand-in's own export, with no SDK delegate: it takes the driver's part, appending a copy of
 * a record to a table (T_RXTX to T_AUDIT above). Summaries and sessions are kept under pcIdentifier,
 * DPI records under pcIdentifier and the 12-byte DXP_SESSION_KEY at pSessionKey, detection logs
 * under Type (a DXP_LOG_TYPE), tracker views under Type (the DXP_DETECTOR whose view it is).
 * Arguments that a table does not use are ignored.
 */
int DxpStubFeed(int Table, int Type, const char *pcIdentifier, const void *pSessionKey, const void *pRecord, uint32_t cbRecord)
{
    if (Table < T_RXTX || Table > T_AUDIT || !pRecord || !cbRecord || (Table == T_DPI && !pSessionKey)) return FAIL;
    REC *r = add_record(Table, Type, 0, pRecord, cbRecord);
    if (Table <= T_DPI && pcIdentifier) strncpy(r->ident, pcIdentifier, sizeof r->ident - 1);
    if (Table == T_DPI) memcpy(r->key, pSessionKey, sizeof r->key);
    return OK;
}

int DxpReadyRxTxList(intptr_t hDxp, uint64_t *pTransaction, uint32_t *pCount)
{
    return ready(hDxp, (FILTER){ T_RXTX }, pTransaction, pCount);
}

int DxpQueryRxTxList(intptr_t hDxp, uint64_t Transaction, uint32_t Index, void *pSummary)
{
    return query(hDxp, Transaction, Index, T_RXTX, pSummary, 0, 0);
}

int DxpCompleteRxTxList(intptr_t hDxp, uint64_t Transaction) { return complete(hDxp, Transaction, T_RXTX); }

int DxpRemoveRxTxList(intptr_t hDxp, const char *pcIdentifier)
{
    if (bad(hDxp)) return FAIL;
    return remove_records((FILTER){ T_RXTX, M_IDENT, .ident = pcIdentifier }, 0, NULL, 0) ? OK : FAIL;
}

int DxpReadySessionList(intptr_t hDxp, uint64_t *pTransaction, const char *pcIdentifier, uint32_t *pCount)
{
    return ready(hDxp, (FILTER){ T_SESSION, M_IDENT, .ident = pcIdentifier }, pTransaction, pCount);
}

int DxpQuerySessionList(intptr_t hDxp, uint64_t Transaction, uint32_t Index, void *pSessionInfo)
{
    return query(hDxp, Transaction, Index, T_SESSION, pSessionInfo, 0, 0);
}

int DxpCompleteSessionList(intptr_t hDxp, uint64_t Transaction) { return complete(hDxp, Transaction, T_SESSION); }

int DxpRemoveSessionList(intptr_t hDxp, const char *pcIdentifier)
{
    if (bad(hDxp)) return FAIL;
    return remove_records((FILTER){ T_SESSION, M_IDENT, .ident = pcIdentifier }, 0, NULL, 0) ? OK : FAIL;
}

int DxpReadyDpiList(intptr_t hDxp, uint64_t *pTransaction, const char *pcIdentifier, const void *pSessionKey, uint32_t *pCount)
{
    return ready(hDxp, (FILTER){ T_DPI, M_IDENT | M_KEY, .ident = pcIdentifier, .key = pSessionKey }, pTransaction, pCount);
}

int DxpQueryDpiList(intptr_t hDxp, uint64_t Transaction, uint32_t Index, void *pDpiInfo)
{
    return query(hDxp, Transaction, Index, T_DPI, pDpiInfo, 0, 0);
}

int DxpCompleteDpiList(intptr_t hDxp, uint64_t Transaction) { return complete(hDxp, Transaction, T_DPI); }

int DxpReadyRxTracker(intptr_t hDxp, int Type, uint64_t *pTransaction, uint32_t *pCount)
{
    return ready(hDxp, (FILTER){ T_RX_TRACKER, M_TYPE, Type }, pTransaction, pCount);
}

int DxpQueryRxTracker(intptr_t hDxp, uint64_t Transaction, uint32_t Index, void *pRecord, uint32_t cbRecord)
{
    return query(hDxp, Transaction, Index, T_RX_TRACKER, pRecord, cbRecord, 1);
}

int DxpCompleteRxTracker(intptr_t hDxp, uint64_t Transaction) { return complete(hDxp, Transaction, T_RX_TRACKER); }

int DxpReadyTxTracker(intptr_t hDxp, int Type, uint64_t *pTransaction, uint32_t *pCount)
{
    return ready(hDxp, (FILTER){ T_TX_TRACKER, M_TYPE, Type }, pTransaction, pCount);
}

int DxpQueryTxTracker(intptr_t hDxp, uint64_t Transaction, uint32_t Index, void *pRecord, uint32_t cbRecord)
{
    return query(hDxp, Transaction, Index, T_TX_TRACKER, pRecord, cbRecord, 1);
}

int DxpCompleteTxTracker(intptr_t hDxp, uint64_t Transaction) { return complete(hDxp, Transaction, T_TX_TRACKER); }

int DxpReadyAudit(intptr_t hDxp, const void *pIn, uint64_t *pTransaction, uint32_t *pCount)
{
    (void)pIn;
    return ready(hDxp, (FILTER){ T_AUDIT }, pTransaction, pCount);
}

int DxpQueryAudit(intptr_t hDxp, uint64_t Transaction, uint32_t Index, void *pEntry)
{
    return query(hDxp, Transaction, Index, T_AUDIT, pEntry, 0, 0);
}

int DxpCompleteAudit(intptr_t hDxp, uint64_t Transaction) { return complete(hDxp, Transaction, T_AUDIT); }
