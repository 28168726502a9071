// A manager program driving the engine through the SDK: dotnet run --project example -- 203.0.113.7 2001:db8::7
// It loads the engine from the path in DXP_ENGINE, else libdxpengine.so beside itself (the stand-in in stubs/).
using System.Net;
using System.Runtime.InteropServices;
using DXPSDK;

IntPtr engine = NativeLibrary.Load(Environment.GetEnvironmentVariable("DXP_ENGINE") ?? Path.Combine(AppContext.BaseDirectory, "libdxpengine.so"));
T Bind<T>(string export) where T : Delegate => Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(engine, export));
var attach = Bind<PFN_DXPATTACH>("DxpAttach");
var command = Bind<PFN_DXPCOMMAND>("DxpCommand");
var addBlockRule = Bind<PFN_DXPADDBLOCKRULE>("DxpAddBlockRule");
var readyBlockRuleList = Bind<PFN_DXPREADYBLOCKRULELIST>("DxpReadyBlockRuleList");
var queryBlockRuleList = Bind<PFN_DXPQUERYBLOCKRULELIST>("DxpQueryBlockRuleList");
var readyLog = Bind<PFN_DXPREADYLOG>("DxpReadyLog");
var queryLog = Bind<PFN_DXPQUERYLOG>("DxpQueryLog");

Bind<PFN_DXPGETVERSION>("DxpGetVersion")(out uint major, out uint minor, out uint patch, out uint revision);
Console.WriteLine($"engine {major}.{minor}.{patch}.{revision}, installed {Bind<PFN_DXPISINSTALLED>("DxpIsInstalled")()}, running {Bind<PFN_DXPISRUNNING>("DxpIsRunning")()}");

// Kept referenced while attached, so that the collector does not free it under the engine.
PFN_DXP_ASYNC_CALLBACK onMessage = (pMessage, pContext) =>
{
    var msg = Marshal.PtrToStructure<DXP_BLOCK_RULE_MSG>(pMessage);
    Console.WriteLine($"  message: block rule for {Address(msg.bIpV4, msg.IpAddr)} from {(DXP_DETECTOR)msg.Detector}");
};
IntPtr h = IntPtr.Zero;
Check(attach(ref h, 0, onMessage, IntPtr.Zero), "attach");

var status = new DXP_ENGINE_STATUS();
Check(Call(ref status, p => Bind<PFN_DXPENGINECHECK>("DxpEngineCheck")(h, p)), "engine check");
Console.WriteLine($"licence: expired {status.bExpired}, {status.LicenseSource}, {status.LicenseServerResult}; filtering {status.bNetworkFiltering}");

Check(command(h, DXP_COMMAND_CODE.DCC_NetworkFilteringOn, IntPtr.Zero, 0, IntPtr.Zero, 0, IntPtr.Zero), "filtering on");
var mode = new PRIVATE_COMMAND_ULONG { Data = (uint)DXP_OPERATION_MODE.DXP_OP_MODE_ACTIVE };
Check(Call(ref mode, p => command(h, DXP_COMMAND_CODE.DCC_OperationModeSet, p, 4, IntPtr.Zero, 0, IntPtr.Zero)), "mode");
Console.WriteLine($"filtering {Query<PRIVATE_COMMAND_ULONG>(DXP_COMMAND_CODE.DCC_NetworkFilteringQuery).Data}, mode {(DXP_OPERATION_MODE)Query<PRIVATE_COMMAND_ULONG>(DXP_COMMAND_CODE.DCC_OperationModeQuery).Data}");

var tx = Query<DXP_TX_SETTINGS>(DXP_COMMAND_CODE.DCC_TxSettingsQuery);
Console.Write($"process alert (1 min): {tx.ProcessTxAlertMbShort} MB -> ");
tx.ProcessTxAlertMbShort = 200;
Check(Call(ref tx, p => command(h, DXP_COMMAND_CODE.DCC_TxSettingsSet, p, (uint)Marshal.SizeOf<DXP_TX_SETTINGS>(), IntPtr.Zero, 0, IntPtr.Zero)), "tx settings");
Console.WriteLine($"{Query<DXP_TX_SETTINGS>(DXP_COMMAND_CODE.DCC_TxSettingsQuery).ProcessTxAlertMbShort} MB");

var ids = new List<long>();
foreach (var arg in args)
{
    byte[] address = IPAddress.Parse(arg).GetAddressBytes();
    var rule = new DXP_BLOCK_RULE_EX
    {
        Rule = new DXP_BLOCK_RULE { Mode = 0, Direction = 2, bIpV4 = address.Length == Sizes.IPV4, IpAddr = address.Concat(new byte[Sizes.IPV6]).Take(Sizes.IPV6).ToArray() }, // Mode 0: 원격 IP, Direction 2: Outbound
        Detector = DXP_DETECTOR.DXP_DETECTOR_USER,
    };
    Check(Call(ref rule, p => addBlockRule(h, p)), "add block rule");
    Console.WriteLine($"blocked {arg}: Id {rule.Id}");
    ids.Add(rule.Id);
}

Check(readyBlockRuleList(h, out ulong transaction, out uint count), "rule list");
for (uint i = 0; i < count; i++)
{
    queryBlockRuleList(h, transaction, i, out DXP_BLOCK_RULE_EX rule);
    Console.WriteLine($"rule {rule.Id}: {Address(rule.Rule.bIpV4, rule.Rule.IpAddr)} direction {rule.Rule.Direction}");
}
Bind<PFN_DXPCOMPLETEBLOCKRULELIST>("DxpCompleteBlockRuleList")(h, transaction);

var removeBlockRule = Bind<PFN_DXPREMOVEBLOCKRULE>("DxpRemoveBlockRule");
if (ids.Count > 0)
{
    Check(removeBlockRule(h, ids[0]), "remove");
    Console.WriteLine($"removed Id {ids[0]}");
}
Console.WriteLine($"removing Id 9999: status {removeBlockRule(h, 9999)}");

Check(readyLog(h, (int)DXP_LOG_TYPE.DXP_LOG_BLOCK_RULE, out transaction, out count), "log");
for (uint i = 0; i < count; i++)
{
    var log = new DXP_BLOCK_RULE_LOG();
    Check(Call(ref log, p => queryLog(h, transaction, i, p, (uint)Marshal.SizeOf<DXP_BLOCK_RULE_LOG>())), "log entry");
    Console.WriteLine($"log {DateTime.FromFileTimeUtc(log.Timestamp):HH:mm:ss} {log.Action} {Address(log.bIpV4, log.IpAddr)} reason {(DXP_BLOCK_RULE_REMOVE_REASON)log.RemoveReason}");
}
Bind<PFN_DXPCOMPLETELOG>("DxpCompleteLog")(h, transaction);

Bind<PFN_DXPDETACH>("DxpDetach")(h);
GC.KeepAlive(onMessage);

T Query<T>(DXP_COMMAND_CODE code) where T : struct
{
    T value = default;
    IntPtr pcbOut = Marshal.AllocHGlobal(4);
    Check(Call(ref value, p => command(h, code, IntPtr.Zero, 0, p, (uint)Marshal.SizeOf<T>(), pcbOut)), code.ToString());
    Marshal.FreeHGlobal(pcbOut);
    return value;
}

static int Call<T>(ref T value, Func<IntPtr, int> call) where T : struct
{
    IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf<T>());
    Marshal.StructureToPtr(value, p, false);
    int status = call(p);
    value = Marshal.PtrToStructure<T>(p);
    Marshal.FreeHGlobal(p);
    return status;
}

static void Check(int status, string what)
{
    if (status != 0) throw new InvalidOperationException($"{what} failed: status {status}");
}

static IPAddress Address(bool isV4, byte[] bytes) => new(isV4 ? bytes[..Sizes.IPV4] : bytes);
