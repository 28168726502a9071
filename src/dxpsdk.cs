namespace DXPSDK;

using System;
using System.Runtime.InteropServices;

public enum DXP_ALERT_KIND : int
{
    DXP_ALERT_KIND_NONE = 0,            // 경보 종류 없음 (수동 차단 등)
    DXP_ALERT_KIND_SHORT_WINDOW,        // 짧은 창 — 1분 누적 송신 임계
    DXP_ALERT_KIND_LONG_WINDOW,         // 긴 창 — 20분 누적 송신 임계
    DXP_ALERT_KIND_PERSISTENCE          // 지속 송신 — 송신이 발생한 윈도우 수 임계 (DEF_TX_PERSISTENCE_BUCKETS)
}
public enum DXP_ALERT_LEVEL : int
{
    DXP_ALERT_LEVEL_NONE = 0,           // 임계 미달
    DXP_ALERT_LEVEL_ALERT,              // 경보 임계 이상
    DXP_ALERT_LEVEL_BLOCK               // 차단 임계 이상 — BLOCK 규칙 자동 생성
}
[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
public struct DXP_BLOCK_RULE
{
    public int Mode;                     // 원격 IP / 로컬 IP / 프로세스 / 도메인 / 위협 태그
    public byte Direction;               // 0=None 1=Inbound 2=Outbound
    [MarshalAs(UnmanagedType.I1)]
    public bool bIpV4;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] IpAddr;

    public ushort Port;                  // 원격 포트
    public byte Protocol;                // 규칙 프로토콜. 0=any 6=TCP 17=UDP (IANA 번호, DXP_RXTX_SUMMARY.IpProtocol과 동일)

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
    public string wProcessPath;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
    public byte[] cDomainPattern;        // 도메인 차단 패턴. 도메인 모드 이외에는 \0
}
public enum DXP_BLOCK_RULE_ACTION : int
{
    DXP_BLOCK_RULE_ACTION_ADD = 1,      // 규칙 추가
    DXP_BLOCK_RULE_ACTION_REMOVE        // 하나의 규칙을 제거
}
/// <summary>
/// Pack = 1 means no padding is inserted between fields, so the managed layout must match the
/// native definition byte for byte; reordering or retyping a field shifts every field after it.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct DXP_BLOCK_RULE_EX
{
    public DXP_BLOCK_RULE Rule;         // 기존 차단 규칙

    // --- 감지기 출처 정보 ---
    public DXP_DETECTOR Detector;       // 어느 감지기가 발동시켰는지 (enum DWORD)
    public DXP_ALERT_KIND AlertKind;    // 경보 종류 (enum DWORD)
    // --- 출처 부가 정보 ---
    public uint ProcessId;           // 프로세스 PID (Tx-Process 감지기에서 역조회용)
    // 추가: 2026-10-24, FKernelManager 기능 추가에 대응
    public ulong AccumulatedBytes;  // 임계 도달 시점 누적 바이트
    public ulong ThresholdBytes;    // 발동 임계값
    // --- 시각 + 위협 태그 (72바이트) ---
    public long CreatedTimestamp;       // FILETIME (UTC)
    /// <summary>
    /// cThreatTag is a fixed 64-byte inline array, so any array assigned before marshalling must be
    /// exactly 64 bytes long or the marshaller throws.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
    public byte[] cThreatTag;           // 위협 태그
    public long Id;                     // 매니저 발급 자동 ID
}
[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
public struct DXP_BLOCK_RULE_LOG
{
    public long Timestamp;

    public int Level;
    public DXP_BLOCK_RULE_ACTION Action; // 규칙 추가 혹은 제거
    public int Mode;                     // 원격 IP / 로컬 IP / 프로세스 / 도메인 / 위협 태그
    public int Detector;                 // [2026-07-06] 출처 감지기 (DXP_DETECTOR)
    public DXP_ALERT_KIND AlertKind;     // [2026-07-06] 출처 세부 종류
    public byte Direction;               // [2026-07-06] 0=None 1=Inbound 2=Outbound
    public byte RemoveReason;            // [2026-07-06] 삭제 시점 사유. 추가 시점은 0(None)
    [MarshalAs(UnmanagedType.I1)]
    public bool bIpV4;
    /// <summary>
    /// Holds 16 bytes for both families; when bIpV4 is true only the leading bytes carry the
    /// address.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] IpAddr;

    public ushort Port;                  // 원격 포트
    public byte Protocol;                // 규칙 프로토콜. 매핑은 DXP_BLOCK_RULE.Protocol 참조.

    public uint ProcessId;

    /// <summary>
    /// ByValTStr with CharSet.Unicode makes this an inline UTF-16 buffer of 260 chars (520 bytes);
    /// longer strings are cut to fit, and one char goes to the terminator.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
    public string wProcessPath;
    /// <summary>
    /// This domain buffer is a byte array rather than a string, so it holds raw 8-bit text;
    /// decoding is up to the reader.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
    public byte[] cDomainPattern;        // [2026-07-06] 도메인 차단 패턴. 도메인 모드 이외에는 \0

    public ulong AccumulatedBytes;
    public ulong ThresholdBytes;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
    public byte[] cThreatTag;
}
/// <summary>
/// Field order here differs from DXP_BLOCK_RULE_LOG (the tag comes before the byte counters), so
/// the two cannot be copied over each other as raw memory.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
public struct DXP_BLOCK_RULE_MSG
{
    public long Timestamp;
    public int Detector;
    public DXP_ALERT_KIND AlertKind;
    public byte Direction;
    public byte Protocol;
    [MarshalAs(UnmanagedType.I1)]
    public bool bIpV4;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] IpAddr;
    public ushort Port;
    public uint ProcessId;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
    public string wProcessPath;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
    public byte[] cDomainPattern;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
    public byte[] cThreatTag;
    public ulong AccumulatedBytes;
    public ulong ThresholdBytes;
}
/// <summary>
/// Stored in the RemoveReason byte of DXP_BLOCK_RULE_LOG, so values must stay below 256.
/// </summary>
public enum DXP_BLOCK_RULE_REMOVE_REASON : int
{
    DXP_BLOCK_RULE_REMOVE_REASON_NONE = 0,        // 추가 시점 이벤트 — 사유 무관
    DXP_BLOCK_RULE_REMOVE_REASON_REMOVE,     // 명시적 RemoveBlockRule
    DXP_BLOCK_RULE_REMOVE_REASON_REMOVE_ALL, // 단일 명령으로 모두 제거
    DXP_BLOCK_RULE_REMOVE_REASON_EXCLUSION   // 제외설정 등록에 의한 자동 정리
}
/// <summary>
/// Codes are numbered from 0 in order, so inserting a new code shifts every value after it and
/// breaks agreement with the native side; add new codes just before DCC_MAX.
/// </summary>
public enum DXP_COMMAND_CODE : int
{
    DCC_None = 0,

    DCC_NetworkFilteringOn,
    DCC_NetworkFilteringOff,
    DCC_NetworkFilteringQuery,

    DCC_OperationModeSet,
    DCC_OperationModeQuery,

    DCC_TxSettingsSet,
    DCC_TxSettingsQuery,

    DCC_RxSettingsSet,    // 추가: 2026-10-24, FKernelManager 기능 추가에 대응
    DCC_RxSettingsQuery,  // 추가

    DCC_TrackerReset,     // 추가

    /// <summary>
    /// DCC_MAX is a count sentinel and is not a command that can be sent.
    /// </summary>
    DCC_MAX
}
/// <summary>
/// These values are written as plain ints in the Detector fields of log and message structs, so the
/// numbers must not change.
/// </summary>
public enum DXP_DETECTOR : int
{
    DXP_DETECTOR_USER = 0,                // 수동 차단 (매니저 GUI/CLI 명시 추가)
    DXP_DETECTOR_TX_PROCESS      = 1,          // 프로세스 송신 감지
    DXP_DETECTOR_TX_REMOTE       = 2,          // 원격 송신 감지
    DXP_DETECTOR_RX_PORTSCAN     = 3,          // 포트 스캔 감지
    DXP_DETECTOR_RX_LATERAL      = 4
}
/// <summary>
/// Without a StructLayout attribute the default for a struct is sequential with ANSI strings, so
/// these ByValTStr fields are 260 single-byte chars each, unlike the Unicode structs.
/// </summary>
public struct DXP_DPI_INFO
{
    public long Timestamp;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
    public string cHostName;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
    public string cData;
}
/// <summary>
/// This struct uses default packing, so ushort and ulong fields are aligned with padding after the
/// byte flags; native code must use the same alignment.
/// </summary>
public struct DXP_ENGINE_STATUS
{
    public byte bExpired;       // 라이선스 만료일 경과
    public ushort LicenseYear;
    public ushort LicenseMonth;
    public ushort LicenseDay;
    public ushort LicenseHour;

    public byte bPolicyKey;     // 정책 키 존재 여부
    public byte bMaKIf;         // 라이선스 만료일 범위 이내
    public byte bMaPIf;         // 보호 정책 쓰기 권한 범위 이내
    public byte bMaCoK;         // 기술지원 권한 유효
    
    public byte bNetworkMonPolicy;       // 네트워크 비정상 트래픽 분석 방지 코드 (0:활성, 1:독립적 비활성화)
    public byte bDynBlockPolicy;         // 네트워크 트래픽 동적 차단 방지 코드 (0:활성, 1:독립적 비활성화)
    
    public byte bNetworkFiltering;
    public byte bDxpDb;

    // 추가: 2026-10-24, FKernelManager 기능 추가에 대응
    public ulong TxMonitorFlags;    // 송신 감지 기능 토글 (DXP_MONITOR_FLAG)
    public ulong RxMonitorFlags;    // 수신 감지 기능 토글 (DXP_MONITOR_FLAG)

    // 추가: 2026-10-25 - 라이선스 상태 정보
    public DXP_LICENSE_SOURCE LicenseSource;               // 현재 라이선스 출처
    public DXP_LICENSE_SERVER_RESULT LicenseServerResult;  // 서버 검증 결과
    /// <summary>
    /// I1 marshals bool as one byte; without it bool defaults to a 4-byte value and every following
    /// offset would shift.
    /// </summary>
    [MarshalAs(UnmanagedType.I1)]
    public bool bLicenseKeySet;                            // 구매키 문자열 설정 여부
    [MarshalAs(UnmanagedType.I1)]
    public bool bSystemClockRolledBack;                    // 시스템 시계 역행 감지 여부
}
/// <summary>
/// No Pack is set, so the fields are naturally aligned; Id, a long, starts on an 8-byte boundary
/// after PrefixLen.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct DXP_EXCLUSION_ENTRY
{
    public DXP_EXCLUSION_KIND Kind;
    public byte Direction;              // 0=Any, 1=In, 2=Out (Kind=Ip일 때만, 그 외 0)
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
    public string wPattern;             // 프로세스 경로 패턴              // [2026-06-06] Kind=Ip일 때 미사용
    [MarshalAs(UnmanagedType.I1)]
    public bool bHasRemoteIp;           // Kind=Process일 때 미사용 (false)
    [MarshalAs(UnmanagedType.I1)]
    public bool bIpV4;                  // Kind=Process일 때 미사용 (false)
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] IpAddr;               // 매니저는 사용자 입력을 export/import용으로 보존
    /// <summary>
    /// For an IPv4 address the prefix length runs 0 to 32, and for IPv6 0 to 128.
    /// </summary>
    public byte PrefixLen;                                                                 // 드라이버는 읽지 않음 (Kind=Ip + 정확 일치 단계)
    public long Id;                     // [2026-06-06]
}
public enum DXP_EXCLUSION_KIND : int
{
    DXP_EXCLUSION_KIND_PROCESS = 1,            // 프로세스 경로 매칭
    DXP_EXCLUSION_KIND_IP = 2
}
/// <summary>
/// All four views share offset 0, so the same 16 bytes can be read as IPv4 bytes, a single IPv4
/// word, IPv6 bytes or IPv6 16-bit words; the union is as large as its largest view, 16 bytes.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
public struct DXP_IP_UNION
{
    [FieldOffset(0)] public IpV4Bytes   bV4;   // IPv4 view: bV4.b0~b3
    /// <summary>
    /// ulV4 overlays bV4 in host byte order, so on a little-endian machine b0 is the low byte of
    /// ulV4; compare or mask ulV4 only with values built the same way.
    /// </summary>
    [FieldOffset(0)] public uint        ulV4;  // IPv4 bin 계산용
    [FieldOffset(0)] public IpV6Bytes   bV6;   // IPv6 view: bV6.b0~b15
    [FieldOffset(0)] public IpV6Words   sV6;   // IPv6 view: sV6.s0~s7
}
/// <summary>
/// Both flags are single bytes with no padding, so the message is exactly 2 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
public struct DXP_LICENSE_MSG { // 라이선스 검증 결과 및 제품 상태 변경 메시지
    [MarshalAs(UnmanagedType.I1)]
    public bool bExpired;
    [MarshalAs(UnmanagedType.I1)]
    public bool bLicenseIntegrity;
}
public enum DXP_LICENSE_SERVER_RESULT : int
{
    DXP_LICENSE_SERVER_NOT_CALLED  = 0, // 미실행 / 오프라인 폴백
    DXP_LICENSE_SERVER_OK          = 1, // 유효 응답
    DXP_LICENSE_SERVER_EXPIRED     = 2, // LICENSE_KEY_EXPIRED
    DXP_LICENSE_SERVER_NOT_FOUND   = 3, // LICENSE_KEY_NOT_FOUND
    DXP_LICENSE_SERVER_DEVICE_QUOTA = 4, // DEVICE_REDUNDANCY_DELETED
    DXP_LICENSE_SERVER_NETWORK_ERROR = 5, // 네트워크 오류 / 타임아웃
    DXP_LICENSE_SERVER_ERROR       = 6  // 서버 오류
}
public enum DXP_LICENSE_SOURCE : int
{
    DXP_LICENSE_SOURCE_POLICY_FILE  = 0, // 검증된 정책 파일
    DXP_LICENSE_SOURCE_AUTH_SERVER  = 1, // 인증서버 유효 판단
    DXP_LICENSE_SOURCE_UNVERIFIED   = 2  // 미검증 (폴백)
}
/// <summary>
/// Numbering starts at 1, so a zero value does not name any log type.
/// </summary>
public enum DXP_LOG_TYPE : int
{
    DXP_LOG_TX_PROCESS = 1,
    DXP_LOG_TX_REMOTE,
    DXP_LOG_RX_PORTSCAN,
    DXP_LOG_RX_LATERAL,
    DXP_LOG_BLOCK_RULE
}
public enum DXP_OPERATION_MODE : int
{
    DXP_OP_MODE_MONITOR = 0,                  // 모니터 모드 (차단 없음)
    DXP_OP_MODE_ACTIVE                        // 능동 차단 모드
}
/// <summary>
/// Without CharSet, cIdentifier is raw bytes; the two DXP_IP_UNION fields each take 16 bytes
/// inline.
/// </summary>
public struct DXP_RXTX_SUMMARY
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 260)]
    public byte[] cIdentifier;
    [MarshalAs(UnmanagedType.I1)]
    public bool bIpV4;
    public uint IpProtocol;
    public byte Origin;
    public DXP_IP_UNION LocalIp;
    public DXP_IP_UNION RemoteIp;
    public ushort LocalPort;
    public ushort RemotePort;
    public ulong ConnectCount;
    public ulong AcceptCount;
    public ulong TotalTxBytes;
    public ulong TotalRxBytes;
    public ulong SessionCount;
}
public static class DXP_RX_DEFAULT
{
    /// <summary>
    /// The alert level is met first at 20 distinct ports and the block level only at 50, so a
    /// source with 20 to 49 ports is alerted but not blocked.
    /// </summary>
    public const uint DXP_DEF_RX_PORTSCAN_ALERT_PORTS   = 20;    // RX 포트 스캔 경보 임계값 — 고유 목적지 포트 수가 이 값 이상이면 ALERT
    public const uint DXP_DEF_RX_PORTSCAN_BLOCK_PORTS   = 50;    // RX 포트 스캔 차단 임계값 — 고유 목적지 포트 수가 이 값 이상이면 BLOCK 규칙 자동 생성
}
public struct DXP_RX_LATERAL_LOG
{
    public long FirstTimestamp;
    public long LastTimestamp;
    public uint OccurrenceCount;
    public DXP_ALERT_LEVEL Level;
    [MarshalAs(UnmanagedType.I1)]
    public bool bIpV4;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] RemoteIp;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] LocalIp;
    [MarshalAs(UnmanagedType.I1)]
    public bool bSourceInternal;
    /// <summary>
    /// Bits follow LATERAL_PORT, so a mask of 5 means SMB (1) and RDP (4) were both seen.
    /// </summary>
    public ushort AdminPortMask;
    public uint DistinctAdminPortCount;
    public uint AttemptCount;
    public ushort LastTargetPort;
}
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct DXP_RX_LATERAL_MSG
{
    public long FirstTimestamp;
    public long LastTimestamp;
    public DXP_ALERT_LEVEL Level;
    [MarshalAs(UnmanagedType.I1)]
    public bool bIpV4;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] RemoteIp;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] LocalIp;
    [MarshalAs(UnmanagedType.I1)]
    public bool bSourceInternal;
    public ushort AdminPortMask;
    public uint DistinctAdminPortCount;
    public uint AttemptCount;
    public ushort LastTargetPort;
}
public struct DXP_RX_LATERAL_VIEW
{
    [MarshalAs(UnmanagedType.I1)]
    public bool bIpV4;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] RemoteIp;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] LocalIp;
    [MarshalAs(UnmanagedType.I1)]
    public bool bSourceInternal;
    /// <summary>
    /// Bits follow LATERAL_PORT; DistinctAdminPortCount is the number of distinct admin ports seen,
    /// e.g. mask 0x0B (SMB, NETBIOS, RPC) gives 3.
    /// </summary>
    public ushort AdminPortMask;
    public uint DistinctAdminPortCount;
    public uint AttemptCount;
    public ushort LastTargetPort;
    public DXP_ALERT_LEVEL AlertLevel;
    public uint OccurrenceCount;
    public long LastActivityTime;
    public long AlertFirstTimestamp;
}
public struct DXP_RX_PORTSCAN_LOG
{
    public long FirstTimestamp;
    public long LastTimestamp;
    public uint OccurrenceCount;
    public DXP_ALERT_LEVEL Level;
    [MarshalAs(UnmanagedType.I1)]
    public bool bIpV4;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] RemoteIp;
    public uint DistinctPortCount;
    public uint Threshold;
}
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct DXP_RX_PORTSCAN_MSG
{
    public long Timestamp;
    public DXP_ALERT_LEVEL Level;
    [MarshalAs(UnmanagedType.I1)]
    public bool bIpV4;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] RemoteIp;
    public uint DistinctPortCount;
    public uint Threshold;
}
public struct DXP_RX_PORTSCAN_VIEW
{
    [MarshalAs(UnmanagedType.I1)]
    public bool bIpV4;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] RemoteIp;
    public uint DistinctPortCount;
    public DXP_ALERT_LEVEL AlertLevel;
    public uint OccurrenceCount;
    public long LastActivityTime;
    public long AlertFirstTimestamp;
}
/// <summary>
/// PortScanAlertUniquePorts and PortScanBlockUniquePorts correspond to the DXP_RX_DEFAULT values of
/// 20 and 50.
/// </summary>
public struct DXP_RX_SETTINGS
{
    public uint MonitorFlags;
    public uint PortScanAlertUniquePorts;
    public uint PortScanBlockUniquePorts;
}
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct DXP_SESSION_INFO
{
    public DXP_SESSION_KEY Key;
    public ulong Bytes;
    public ulong Count;
    public uint SessionId;
    public long ProcessCreateTime;
    public uint DpiCount;
    public uint cbProcessPath;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
    public string wProcessPath;
}
public struct DXP_SESSION_KEY
{
    public uint Action;
    public ushort Port;
    public ushort Port2;
    public uint ProcessId;
}
/// <summary>
/// Each pair keeps alert below block, so alerting always comes first; for a process over the short
/// window that is 100 MB against 1000 MB.
/// </summary>
public static class DXP_TX_DEFAULT
{
    public const uint DEF_TX_PROC_ALERT_MB_SHORT = 100;        // 프로세스 송신 경보(짧은 창) — 1분 누적 송신(MB)이 이 값 이상이면 ALERT
    public const uint DEF_TX_PROC_BLOCK_MB_SHORT = 1000;       // 프로세스 송신 차단(짧은 창) — 1분 누적 송신(MB)이 이 값 이상이면 BLOCK 규칙 자동 생성
    public const uint DEF_TX_REMOTE_ALERT_MB_SHORT = 50;       // 원격 송신 경보(짧은 창) — 1분 누적 송신(MB)이 이 값 이상이면 ALERT
    public const uint DEF_TX_REMOTE_BLOCK_MB_SHORT = 500;      // 원격 송신 차단(짧은 창) — 1분 누적 송신(MB)이 이 값 이상이면 BLOCK 규칙 자동 생성
    public const uint DEF_TX_PROC_ALERT_MB_LONG = 500;       // 프로세스 송신 경보(긴 창) — 20분 누적 송신(MB)이 이 값 이상이면 ALERT
    public const uint DEF_TX_PROC_BLOCK_MB_LONG = 2000;      // 프로세스 송신 차단(긴 창) — 20분 누적 송신(MB)이 이 값 이상이면 BLOCK 규칙 자동 생성
    public const uint DEF_TX_REMOTE_ALERT_MB_LONG = 200;       // 원격 송신 경보(긴 창) — 20분 누적 송신(MB)이 이 값 이상이면 ALERT
    public const uint DEF_TX_REMOTE_BLOCK_MB_LONG = 1000;      // 원격 송신 차단(긴 창) — 20분 누적 송신(MB)이 이 값 이상이면 BLOCK 규칙 자동 생성
    /// <summary>
    /// Counted in windows rather than bytes, so a small but steady sender can reach this alert
    /// without ever crossing a byte threshold.
    /// </summary>
    public const uint DEF_TX_PERSISTENCE_BUCKETS = 20;         // 지속 송신 경보 임계 — 송신이 발생한 윈도우 수가 이 값 이상이면 ALERT
}
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct DXP_TX_PROCESS_LOG
{
    public long FirstTimestamp;
    public long LastTimestamp;
    public uint OccurrenceCount;
    public DXP_ALERT_LEVEL Level;
    public DXP_ALERT_KIND AlertKind;
    public uint ProcessId;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
    public string wProcessPath;
    [MarshalAs(UnmanagedType.I1)]
    public bool bIpV4;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] RemoteIp;
    public ushort RemotePort;
    public ulong AccumulatedBytes;
    public ulong ThresholdBytes;
}
[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
public struct DXP_TX_PROCESS_MSG
{
    public long Timestamp;
    public DXP_ALERT_LEVEL Level;
    public DXP_ALERT_KIND AlertKind;
    public uint ProcessId;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
    public string wProcessPath;
    [MarshalAs(UnmanagedType.I1)]
    public bool bIpV4;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] RemoteIp;
    public ushort RemotePort;
    public ulong AccumulatedBytes;
    public ulong ThresholdBytes;
}
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct DXP_TX_PROCESS_VIEW
{
    public uint ProcessId;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
    public string wProcessPath;
    [MarshalAs(UnmanagedType.I1)]
    public bool bIpV4;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] RemoteIp;
    public ushort RemotePort;
    public ulong TotalTxBytes;
    public ulong ShortWindowTxBytes;
    public DXP_ALERT_LEVEL ShortAlertLevel;
    public ulong LongWindowTxBytes;
    public DXP_ALERT_LEVEL LongAlertLevel;
    public uint ActiveBuckets;
    [MarshalAs(UnmanagedType.I1)]
    public bool bPersistenceAlerted;
    public long ProcessCreateTime;
    public long LastActivityTime;
}
public struct DXP_TX_REMOTE_LOG
{
    public long FirstTimestamp;
    public long LastTimestamp;
    public uint OccurrenceCount;
    public DXP_ALERT_LEVEL Level;
    public DXP_ALERT_KIND AlertKind;
    [MarshalAs(UnmanagedType.I1)]
    public bool bIpV4;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] RemoteIp;
    public ulong AccumulatedBytes;
    public ulong ThresholdBytes;
}
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct DXP_TX_REMOTE_MSG
{
    public long Timestamp;
    public DXP_ALERT_LEVEL Level;
    public DXP_ALERT_KIND AlertKind;
    [MarshalAs(UnmanagedType.I1)]
    public bool bIpV4;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] RemoteIp;
    public ulong AccumulatedBytes;
    public ulong ThresholdBytes;
}
public struct DXP_TX_REMOTE_VIEW
{
    [MarshalAs(UnmanagedType.I1)]
    public bool bIpV4;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public byte[] RemoteIp;
    public ulong TotalTxBytes;
    public ulong ShortWindowTxBytes;
    public DXP_ALERT_LEVEL ShortAlertLevel;
    public ulong LongWindowTxBytes;
    public DXP_ALERT_LEVEL LongAlertLevel;
    public uint ActiveBuckets;
    [MarshalAs(UnmanagedType.I1)]
    public bool bPersistenceAlerted;
    public long LastActivityTime;
}
/// <summary>
/// The Mb fields are in megabytes, while the accumulated and threshold fields in logs and messages
/// are in bytes; 100 MB is 104,857,600 bytes if the engine counts 1 MB as 1,048,576 bytes.
/// </summary>
public struct DXP_TX_SETTINGS
{
    public uint MonitorFlags;
    public uint ProcessTxAlertMbShort;
    public uint ProcessTxBlockMbShort;
    public uint RemoteTxAlertMbShort;
    public uint RemoteTxBlockMbShort;
    public uint ProcessTxAlertMbLong;
    public uint ProcessTxBlockMbLong;
    public uint RemoteTxAlertMbLong;
    public uint RemoteTxBlockMbLong;
    public uint PersistenceBucketThreshold;
    [MarshalAs(UnmanagedType.I1)]
    public bool bMonitorAcceptedSessionTx;
}
/// <summary>
/// The header holds only the command code, 4 bytes, with no padding under Pack = 1.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct IPC_DXP_COMMAND_HEADER
{
    public DXP_COMMAND_CODE Code;
}
public struct IpV4Bytes
{
    public byte b0, b1, b2, b3;
}
public struct IpV6Bytes
{
    public byte b0, b1, b2, b3, b4, b5, b6, b7, b8, b9, b10, b11, b12, b13, b14, b15;
}
public struct IpV6Words
{
    public ushort s0, s1, s2, s3, s4, s5, s6, s7;
}
/// <summary>
/// Each constant is a single bit, so several ports combine with bitwise OR into AdminPortMask; for
/// example SMB | RDP | SSH = 1 + 4 + 16 = 21.
/// </summary>
public static class LATERAL_PORT
{
    public const ushort SMB        = 1;  // 445
    public const ushort NETBIOS    = 2;  // 137
    public const ushort RDP        = 4;  // 3389
    public const ushort RPC        = 8;  // 135
    public const ushort SSH        = 16; // 22
    public const ushort WINRM      = 32; // 5985
    public const ushort WINRM_TLS  = 64; // 5986
}
/// <summary>
/// Cdecl must match the native export convention; a mismatch corrupts the stack when the call
/// returns.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int PFN_DXPADDBLOCKRULE(IntPtr hDxp, IntPtr pRuleEx);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int PFN_DXPADDEXCLUSION(IntPtr hDxp, IntPtr pEntry);
/// <summary>
/// The callback delegate passed here must be kept referenced on the managed side for as long as the
/// handle is attached, or the garbage collector may free it while native code still calls it.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int PFN_DXPATTACH(ref IntPtr phDxp, uint Options, PFN_DXP_ASYNC_CALLBACK pfnRealtimeAsyncCallback, IntPtr pContext);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int PFN_DXPCOMMAND(IntPtr hDxp, DXP_COMMAND_CODE Code, IntPtr pInData, uint cbInData, IntPtr pOutData, uint cbOutData, IntPtr pcbOutData);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int PFN_DXPCOMPLETEAUDIT(IntPtr hDxp, ulong Transaction);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int PFN_DXPCOMPLETEBLOCKRULELIST(IntPtr hDxp, ulong Transaction);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int PFN_DXPCOMPLETEDPILIST(IntPtr hDxp, ulong Transaction);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int PFN_DXPCOMPLETEEXCLUSION(IntPtr hDxp, ulong Transaction);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int PFN_DXPCOMPLETELOG(IntPtr hDxp, ulong Transaction);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int PFN_DXPCOMPLETERXTRACKER(IntPtr hDxp, ulong Transaction);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int PFN_DXPCOMPLETERXTXLIST(IntPtr hDxp, ulong Transaction);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int PFN_DXPCOMPLETESESSIONLIST(IntPtr hDxp, ulong Transaction);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int PFN_DXPCOMPLETETXTRACKER(IntPtr hDxp, ulong Transaction);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void PFN_DXPDETACH(IntPtr hDxp);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int PFN_DXPENGINECHECK(IntPtr hDxp, IntPtr pStatus);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int PFN_DXPGETVERSION(out uint pMajor, out uint pMinor, out uint pPatch, out uint pRevision);
/// <summary>
/// The return value is marshalled as a one-byte bool to match the native return type.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
[return: MarshalAs(UnmanagedType.I1)]
public delegate bool PFN_DXPISINSTALLED();
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int PFN_DXPISRUNNING();
/// <summary>
/// Query calls read one entry at a time by Index within a Transaction; the matching Complete call
/// ends that Transaction.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int PFN_DXPQUERYAUDIT(IntPtr hDxp, ulong Transaction, uint Index, IntPtr pEntry);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int PFN_DXPQUERYBLOCKRULELIST(IntPtr hDxp, ulong Transaction, uint Index, out DXP_BLOCK_RULE_EX pRuleEx);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int PFN_DXPQUERYDPILIST(IntPtr hDxp, ulong Transaction, uint Index, IntPtr pDpiInfo);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int PFN_DXPQUERYEXCLUSION(IntPtr hDxp, ulong Transaction, uint Index, out DXP_EXCLUSION_ENTRY pEntry);
/// <summary>
/// cbLog gives the size of the pLog buffer so the engine can tell which DXP_LOG_TYPE structure the
/// caller expects.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int PFN_DXPQUERYLOG(IntPtr hDxp, ulong Transaction, uint Index, IntPtr pLog, uint cbLog);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int PFN_DXPQUERYRXTRACKER(IntPtr hDxp, ulong Transaction, uint Index, IntPtr pRecord, uint cbRecord);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int PFN_DXPQUERYRXTXLIST(IntPtr hDxp, ulong Transaction, uint Index, IntPtr pSummary);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int PFN_DXPQUERYSESSIONLIST(IntPtr hDxp, ulong Transaction, uint Index, IntPtr pSessionInfo);
