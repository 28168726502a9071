/*
 * Declares the managed side of a native library's calling interface: buffer-size constants, bit
 * flags for filtering RX and TX network monitoring, delegate types that unmanaged function
 * pointers can be bound to, and byte-packed structs for private command payloads. Most Ready
 * delegates return a transaction value and a record count through out parameters.
 * PFN_DXPQUERYTXTRACKER takes a transaction and an index, plus a caller-owned buffer and its byte
 * size.
 */
using System;
using System.Runtime.InteropServices;

namespace DXPSDK
{
    /// <summary>
    /// IPV4 and IPV6 are address lengths in bytes. SIZE1024 and SIZE2048 set SizeConst for the
    /// private command arrays below, so changing them changes the struct layout that native code
    /// receives.
    /// </summary>
    public static class Sizes
    {
        // Default size
        public const int IPV4 = 4;
        public const int IPV6 = 16;
        public const int SIZE16 = 16;
        public const int SIZE20 = 20;
        public const int SIZE32 = 32;   // Apikey.
        public const int SIZE50 = 50;
        public const int SIZE64 = 64;
        public const int SIZE100 = 100;
        public const int SIZE260 = 260;
        public const int SIZE512 = 512;
        public const int SIZE600 = 600;
        public const int SIZE1024 = 1024;
        public const int SIZE2048 = 2048;
        public const int SIZE4096 = 4096;
    }

    // RXによるネットワーク監視のフィルタ条件
    public static class RX_MONITOR_FLAG
    {
        /// <summary>
        /// Each value is a single bit, so they combine with OR: ALL is 1 | 2 = 3.
        /// </summary>
        public const uint PORTSCAN = 1;     // 対象含む
        public const uint LATERAL = 2;     // 対象含む
        public const uint ALL = PORTSCAN | LATERAL; // 対象含む
    }

    // TXによるネットワーク監視のフィルタ条件
    public static class TX_MONITOR_FLAG
    {
        /// <summary>
        /// These values are the same as the RX flags (1, 2 and 3) but have a different meaning, and
        /// both are plain uint, so the compiler will not catch a flag passed from the wrong class.
        /// </summary>
        public const uint PROCESS = 1;     // 対象含まない
        public const uint REMOTE = 2;     // 対象含まない
        public const uint ALL = PROCESS | REMOTE; // 対象含まない
    }


    /// <summary>
    /// This callback uses StdCall while every other delegate here uses Cdecl. The delegate instance
    /// handed to native code must stay referenced for as long as native code can call it, or the
    /// garbage collector may collect it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void PFN_DXP_ASYNC_CALLBACK(IntPtr pMessage, IntPtr pContext);

    /// <summary>
    /// The path is passed as a raw pointer, so the caller allocates that memory and frees it after
    /// the call.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int PFN_DXPSETLICENSEFILE(
        IntPtr pwFilePath);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int PFN_DXPSETLICENSEKEY(
        IntPtr pcApiKey);

    /// <summary>
    /// By default a bool parameter is marshaled as a 4-byte Win32 BOOL.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int PFN_DXPTERMINATE(
        bool bTerminate);

    /// <summary>
    /// pcIdentifier is copied to a null-terminated ANSI string that lasts only for the call.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int PFN_DXPREADYSESSIONLIST(
        nint hDxp,
        out ulong pTransaction,
        [MarshalAs(UnmanagedType.LPStr)] string pcIdentifier,
        out uint pCount);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int PFN_DXPREADYRXTXLIST(
        nint hDxp,
        out ulong pTransaction,
        out uint pCount);

    /// <summary>
    /// pSessionKey is a raw pointer, so its memory must stay valid for the duration of the call.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int PFN_DXPREADYDPILIST(
        nint hDxp,
        out ulong pTransaction,
        [MarshalAs(UnmanagedType.LPStr)] string pcIdentifier,
        nint pSessionKey,
        out uint pCount);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int PFN_DXPREMOVERXTXLIST(
        nint hDxp,
        [MarshalAs(UnmanagedType.LPStr)] string pcIdentifier);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int PFN_DXPREMOVESESSIONLIST(
        nint hDxp,
        [MarshalAs(UnmanagedType.LPStr)] string pcIdentifier);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int PFN_DXPREADYLOG(
        nint hDxp,
        int Type,
        out ulong pTransaction,
        out uint pCount);

    /// <summary>
    /// pRecord points to a caller-allocated buffer of cbRecord bytes, and Transaction comes from a
    /// prior Ready call's out value.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int PFN_DXPQUERYTXTRACKER(
        nint hDxp,
        ulong Transaction,
        uint Index,
        nint pRecord,
        uint cbRecord);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int PFN_DXPREADYRXTRACKER(
        nint hDxp,
        int Type,
        out ulong pTransaction,
        out uint pCount);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int PFN_DXPREADYTXTRACKER(
        nint hDxp,
        int Type,
        out ulong pTransaction,
        out uint pCount);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int PFN_DXPREADYAUDIT(
        nint hDxp,
        nint pIn,
        out ulong pTransaction,
        out uint pCount);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int PFN_DXPREADYEXCLUSION(
        nint hDxp,
        DXP_EXCLUSION_KIND Kind,
        byte Direction,
        out ulong pTransaction,
        out uint pCount);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int PFN_DXPREMOVEEXCLUSION(
        nint hDxp,
        DXP_EXCLUSION_KIND Kind,
        byte Direction,
        long EntryId);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int PFN_DXPREMOVEALLEXCLUSION(
        nint hDxp,
        DXP_EXCLUSION_KIND Kind,
        byte Direction);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int PFN_DXPREADYBLOCKRULELIST(
        nint hDxp,
        out ulong pTransaction,
        out uint pCount);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int PFN_DXPREMOVEBLOCKRULE(
        nint hDxp,
        long Id);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int PFN_DXPREMOVEALLBLOCKRULES(
        nint hDxp);

    // PrivateCommand用
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PRIVATE_COMMAND_BYTE
    {
        /// <summary>
        /// Pack = 1 leaves no padding, so the struct is 4 + 1024 = 1028 bytes, and Size sits
        /// directly before the array.
        /// </summary>
        public uint Size;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Sizes.SIZE1024)]
        public byte[] Data;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PRIVATE_COMMAND_CSTR
    {
        public uint cchStr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Sizes.SIZE1024)]
        public byte[] cStr;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PRIVATE_COMMAND_CSTR2048
    {
        /// <summary>
        /// The length field here is 8 bytes, unlike the 4-byte field in the 1024-byte variants, so
        /// the layout is 8 + 2048 = 2056 bytes.
        /// </summary>
        public ulong cchStr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Sizes.SIZE2048)]
        public byte[] cStr;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PRIVATE_COMMAND_ULONG
    {
        /// <summary>
        /// A Windows ULONG is 32 bits, which is why this field is uint rather than ulong.
        /// </summary>
        public uint Data;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PRIVATE_COMMAND_ULONGLONG
    {
        public UInt64 Data;
    }
}
