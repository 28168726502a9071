using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using DXPSDK;
using Xunit;

// The stand-in is one engine per process, so the engine tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The engine's exports bound to the SDK's delegates as a caller binds them, here from the stand-in in stubs/.
static class Engine
{
    // Each delegate field below is bound to the export named Dxp and the field's name.
    static Engine()
    {
        IntPtr library = NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "libdxpengine.so"));
        foreach (var field in typeof(Engine).GetFields())
            if (field.FieldType.IsSubclassOf(typeof(Delegate)))
                field.SetValue(null, Marshal.GetDelegateForFunctionPointer(NativeLibrary.GetExport(library, "Dxp" + field.Name), field.FieldType));
    }

#pragma warning disable CS0649 // set by the static constructor
    public static PFN_DXPISINSTALLED IsInstalled;
    public static PFN_DXPISRUNNING IsRunning;
    public static PFN_DXPTERMINATE Terminate;
    public static PFN_DXPGETVERSION GetVersion;
    public static PFN_DXPATTACH Attach;
    public static PFN_DXPDETACH Detach;
    public static PFN_DXPSETLICENSEFILE SetLicenseFile;
    public static PFN_DXPSETLICENSEKEY SetLicenseKey;
    public static PFN_DXPENGINECHECK EngineCheck;
    public static PFN_DXPCOMMAND Command;
    public static PFN_DXPADDBLOCKRULE AddBlockRule;
    public static PFN_DXPREADYBLOCKRULELIST ReadyBlockRuleList;
    public static PFN_DXPQUERYBLOCKRULELIST QueryBlockRuleList;
    public static PFN_DXPCOMPLETEBLOCKRULELIST CompleteBlockRuleList;
    public static PFN_DXPREMOVEBLOCKRULE RemoveBlockRule;
    public static PFN_DXPREMOVEALLBLOCKRULES RemoveAllBlockRules;
    public static PFN_DXPREADYLOG ReadyLog;
    public static PFN_DXPQUERYLOG QueryLog;
    public static PFN_DXPCOMPLETELOG CompleteLog;
    public static PFN_DXPADDEXCLUSION AddExclusion;
    public static PFN_DXPREADYEXCLUSION ReadyExclusion;
    public static PFN_DXPQUERYEXCLUSION QueryExclusion;
    public static PFN_DXPCOMPLETEEXCLUSION CompleteExclusion;
    public static PFN_DXPREMOVEEXCLUSION RemoveExclusion;
    public static PFN_DXPREMOVEALLEXCLUSION RemoveAllExclusion;

    public static PFN_DXPREADYRXTXLIST ReadyRxTxList;
    public static PFN_DXPQUERYRXTXLIST QueryRxTxList;
    public static PFN_DXPCOMPLETERXTXLIST CompleteRxTxList;
    public static PFN_DXPREMOVERXTXLIST RemoveRxTxList;
    public static PFN_DXPREADYSESSIONLIST ReadySessionList;
    public static PFN_DXPQUERYSESSIONLIST QuerySessionList;
    public static PFN_DXPCOMPLETESESSIONLIST CompleteSessionList;
    public static PFN_DXPREMOVESESSIONLIST RemoveSessionList;
    public static PFN_DXPREADYDPILIST ReadyDpiList;
    public static PFN_DXPQUERYDPILIST QueryDpiList;
    public static PFN_DXPCOMPLETEDPILIST CompleteDpiList;
    public static PFN_DXPREADYRXTRACKER ReadyRxTracker;
    public static PFN_DXPQUERYRXTRACKER QueryRxTracker;
    public static PFN_DXPCOMPLETERXTRACKER CompleteRxTracker;
    public static PFN_DXPREADYTXTRACKER ReadyTxTracker;
    public static PFN_DXPQUERYTXTRACKER QueryTxTracker;
    public static PFN_DXPCOMPLETETXTRACKER CompleteTxTracker;
    public static PFN_DXPREADYAUDIT ReadyAudit;
    public static PFN_DXPQUERYAUDIT QueryAudit;
    public static PFN_DXPCOMPLETEAUDIT CompleteAudit;

    // The stand-in's own export, which takes the driver's part: it appends a copy of a record to one table.
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int PFN_STUBFEED(int Table, int Type, [MarshalAs(UnmanagedType.LPStr)] string pcIdentifier, IntPtr pSessionKey, IntPtr pRecord, uint cbRecord);
    public static PFN_STUBFEED StubFeed;
#pragma warning restore CS0649

    // An address's bytes in the 16-byte field that holds both families.
    public static byte[] Ip(params byte[] bytes) => bytes.Concat(new byte[Sizes.IPV6 - bytes.Length]).ToArray();

    public static uint SizeOf<T>() => (uint)Marshal.SizeOf<T>();

    // Marshals value into native memory, makes the call with its address, and reads it back.
    public static int Call<T>(ref T value, Func<IntPtr, int> call) where T : struct
    {
        IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf<T>());
        try
        {
            Marshal.StructureToPtr(value, p, false);
            int status = call(p);
            value = Marshal.PtrToStructure<T>(p);
            return status;
        }
        finally { Marshal.FreeHGlobal(p); }
    }

    // Reads entries 0 to count - 1 of a transaction and completes it.
    public static List<T> Read<T>(ulong tx, uint count, Func<ulong, uint, IntPtr, int> query, Func<ulong, int> complete) where T : struct
    {
        var list = new List<T>();
        for (uint i = 0; i < count; i++)
        {
            T item = default;
            Assert.Equal(0, Call(ref item, p => query(tx, i, p)));
            list.Add(item);
        }
        Assert.Equal(0, complete(tx));
        return list;
    }

    public static void AssertFields<T>(T expected, T actual)
    {
        foreach (var field in typeof(T).GetFields())
            Assert.Equal(field.GetValue(expected), field.GetValue(actual));
    }
}

// Each test attaches as one client, keeping the block-rule messages it is called with, and detaches.
public abstract class EngineSession : IDisposable
{
    protected IntPtr h;
    protected readonly List<DXP_BLOCK_RULE_MSG> Messages = new();
    protected readonly PFN_DXP_ASYNC_CALLBACK Callback;

    protected EngineSession()
    {
        Callback = (message, context) => Messages.Add(Marshal.PtrToStructure<DXP_BLOCK_RULE_MSG>(message));
        Assert.Equal(0, Engine.Attach(ref h, 0, Callback, IntPtr.Zero));
    }

    public void Dispose() => Engine.Detach(h);
}
