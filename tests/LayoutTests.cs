using System.Runtime.InteropServices;
using DXPSDK;
using Xunit;

public class LayoutTests
{
    // The layout rules that the declarations' comments state; every caller's marshalling rests on them.
    [Fact]
    public void Structs_have_the_sizes_and_overlays_their_comments_give()
    {
        Assert.Equal(1028, Marshal.SizeOf<PRIVATE_COMMAND_BYTE>());
        Assert.Equal(1028, Marshal.SizeOf<PRIVATE_COMMAND_CSTR>());
        Assert.Equal(2056, Marshal.SizeOf<PRIVATE_COMMAND_CSTR2048>());
        Assert.Equal(4, Marshal.SizeOf<PRIVATE_COMMAND_ULONG>());
        Assert.Equal(2, Marshal.SizeOf<DXP_LICENSE_MSG>());
        Assert.Equal(4, Marshal.SizeOf<IPC_DXP_COMMAND_HEADER>());
        Assert.Equal(16, Marshal.SizeOf<DXP_IP_UNION>());
        Assert.Equal(913, Marshal.SizeOf<DXP_BLOCK_RULE_EX>());

        var ip = new DXP_IP_UNION { ulV4 = 0x0A0B0C0D };
        Assert.Equal(0x0D, ip.bV4.b0);
        Assert.Equal(0x0A, ip.bV4.b3);
        Assert.Equal(0x0D, ip.bV6.b0);
        Assert.Equal((ushort)(ip.bV6.b1 << 8 | ip.bV6.b0), ip.sV6.s0);
    }
}
