using System;
using System.Runtime.InteropServices;
using BELMENIA.Hook;
using Xunit;

namespace BELMENIA.Tests
{
    public class MouseHookTests
    {
        private static LowLevelMouseHookedEventArgs Hooked(MouseMessage arg_message, int arg_mouseData, int arg_flags)
        {
            MsLlHookStruct hookStruct = new MsLlHookStruct();
            hookStruct.mouseData = arg_mouseData;
            hookStruct.flags = arg_flags;
            return new LowLevelMouseHookedEventArgs(arg_message, ref hookStruct);
        }

        [Fact]
        public void WheelDataTakesTheSignedHighWordAsDirectionAndWholeNotches()
        {
            LowLevelMouseHookedEventArgs forward = Hooked(MouseMessage.Wheel, 240 << 16, 0);
            Assert.Equal(240, forward.MouseData);
            Assert.Equal(WheelDirection.Forward, forward.WheelData.Direction);
            Assert.Equal(2, forward.WheelData.RotateNumber);

            LowLevelMouseHookedEventArgs backward = Hooked(MouseMessage.Wheel, -180 << 16, 0);
            Assert.Equal(-180, backward.MouseData);
            Assert.Equal(WheelDirection.Backword, backward.WheelData.Direction);
            Assert.Equal(1, backward.WheelData.RotateNumber);
        }

        [Fact]
        public void OtherMessagesHaveNoWheelDataAndReadInjectedFromFlagBitZero()
        {
            LowLevelMouseHookedEventArgs injected = Hooked(MouseMessage.LDown, 0, 1);
            Assert.Null(injected.WheelData);
            Assert.True(injected.IsInjected);

            Assert.False(Hooked(MouseMessage.Move, 0, 2).IsInjected);
        }

        [Fact]
        public void ExtraInfoIsReadWhereWindowsWritesIt()
        {
            // MSLLHOOKSTRUCT: pt, mouseData, flags and time take 20 bytes, then dwExtraInfo at its
            // natural alignment, 24 in a 64-bit process.
            IntPtr native = Marshal.AllocHGlobal(32);
            for (int i = 0; i < 32; i += 4) Marshal.WriteInt32(native, i, 0);
            Marshal.WriteIntPtr(native, IntPtr.Size == 8 ? 24 : 20, new IntPtr(0x1234));
            MsLlHookStruct hookStruct = Marshal.PtrToStructure<MsLlHookStruct>(native);
            Marshal.FreeHGlobal(native);
            Assert.Equal(new IntPtr(0x1234), new LowLevelMouseHookedEventArgs(MouseMessage.Move, ref hookStruct).ExtraInfo);
        }
    }
}
