using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using DXPSDK;
using Xunit;

// The stand-in is one engine per process, so the engine tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The engine's exports bound to the SDK's delegates as a caller binds them, here from the stand-in in stubs/.
static class E
{
    static readonly IntPtr Library = NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "libdxpengine.so"));

    public static T Bind<T>(string export) where T : Delegate =>
        Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(Library, export));

    public static readonly PFN_DXPISINSTALLED IsInstalled = Bind<PFN_DXPISINSTALLED>("DxpIsInstalled");
    public static readonly PFN_DXPISRUNNING IsRunning = Bind<PFN_DXPISRUNNING>("DxpIsRunning");
    public static readonly PFN_DXPTERMINATE Terminate = Bind<PFN_DXPTERMINATE>("DxpTerminate");
    public static readonly PFN_DXPGETVERSION GetVersion = Bind<PFN_DXPGETVERSION>("DxpGetVersion");
    public static readonly PFN_DXPATTACH Attach = Bind<PFN_DXPATTACH>("DxpAttach");
    public static readonly PFN_DXPDETACH Detach = Bind<PFN_DXPDETACH>("DxpDetach");
    public static readonly PFN_DXPSETLICENSEFILE SetLicenseFile = Bind<PFN_DXPSETLICENSEFILE>("DxpSetLicenseFile");
    public static readonly PFN_DXPSETLICENSEKEY SetLicenseKey = Bind<PFN_DXPSETLICENSEKEY>("DxpSetLicenseKey");
    public static readonly PFN_DXPENGINECHECK EngineCheck = Bind<PFN_DXPENGINECHECK>("DxpEngineCheck");
    public static readonly PFN_DXPCOMMAND Command = Bind<PFN_DXPCOMMAND>("DxpCommand");
    public static readonly PFN_DXPADDBLOCKRULE AddBlockRule = Bind<PFN_DXPADDBLOCKRULE>("DxpAddBlockRule");
    public static readonly PFN_DXPREADYBLOCKRULELIST ReadyBlockRuleList = Bind<PFN_DXPREADYBLOCKRULELIST>("DxpReadyBlockRuleList");
    public static readonly PFN_DXPQUERYBLOCKRULELIST QueryBlockRuleList = Bind<PFN_DXPQUERYBLOCKRULELIST>("DxpQueryBlockRuleList");
    public static readonly PFN_DXPCOMPLETEBLOCKRULELIST CompleteBlockRuleList = Bind<PFN_DXPCOMPLETEBLOCKRULELIST>("DxpCompleteBlockRuleList");
    public static readonly PFN_DXPREMOVEBLOCKRULE RemoveBlockRule = Bind<PFN_DXPREMOVEBLOCKRULE>("DxpRemoveBlockRule");
    public static readonly PFN_DXPREMOVEALLBLOCKRULES RemoveAllBlockRules = Bind<PFN_DXPREMOVEALLBLOCKRULES>("DxpRemoveAllBlockRules");
    public static readonly PFN_DXPREADYLOG ReadyLog = Bind<PFN_DXPREADYLOG>("DxpReadyLog");
    public static readonly PFN_DXPQUERYLOG QueryLog = Bind<PFN_DXPQUERYLOG>("DxpQueryLog");
    public static readonly PFN_DXPCOMPLETELOG CompleteLog = Bind<PFN_DXPCOMPLETELOG>("DxpCompleteLog");
    public static readonly PFN_DXPADDEXCLUSION AddExclusion = Bind<PFN_DXPADDEXCLUSION>("DxpAddExclusion");
    public static readonly PFN_DXPREADYEXCLUSION ReadyExclusion = Bind<PFN_DXPREADYEXCLUSION>("DxpReadyExclusion");
    public static readonly PFN_DXPQUERYEXCLUSION QueryExclusion = Bind<PFN_DXPQUERYEXCLUSION>("DxpQueryExclusion");
    public static readonly PFN_DXPCOMPLETEEXCLUSION CompleteExclusion = Bind<PFN_DXPCOMPLETEEXCLUSION>("DxpCompleteExclusion");
    public static readonly PFN_DXPREMOVEEXCLUSION RemoveExclusion = Bind<PFN_DXPREMOVEEXCLUSION>("DxpRemoveExclusion");
    public static readonly PFN_DXPREMOVEALLEXCLUSION RemoveAllExclusion = Bind<PFN_DXPREMOVEALLEXCLUSION>("DxpRemoveAllExclusion");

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
        Assert.Equal(0, E.Attach(ref h, 0, Callback, IntPtr.Zero));
    }

    public void Dispose() => E.Detach(h);
}
