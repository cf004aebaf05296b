using System;
using System.Linq;
using System.Runtime.InteropServices;
using BELMENIA.BaseComponent;
using Xunit;

namespace BELMENIA.Tests
{
    public class KeyInputTests
    {
        private const UInt16 VK_A = 0x41;
        private const UInt16 VK_LEFT = 0x25;
        private const UInt16 VK_LSHIFT = 0xA0;
        private const UInt16 VK_LCONTROL = 0xA2;

        [Fact]
        public void ModifiersGoDownInOrderAroundTheKeyAndUpInReverse()
        {
            KeyInput.INPUT[] inputs = KeyInput.CreateInputs(VK_A, new UInt16[] { VK_LSHIFT, VK_LCONTROL });

            Assert.Equal(new UInt16[] { VK_LSHIFT, VK_LCONTROL, VK_A, VK_A, VK_LCONTROL, VK_LSHIFT }, inputs.Select(i => i.u.ki.wVk));
            Assert.Equal(new bool[] { false, false, false, true, true, true }, inputs.Select(i => (i.u.ki.dwFlags & KeyInput.KEYEVENTF_KEYUP) != 0));
            Assert.All(inputs, i => Assert.Equal(1u, i.type));
        }

        [Fact]
        public void ArrowsCarryTheExtendedFlagAndLettersDoNot()
        {
            Assert.All(KeyInput.CreateInputs(VK_LEFT, new UInt16[0]), i => Assert.NotEqual(0u, i.u.ki.dwFlags & KeyInput.KEYEVENTF_EXTENDEDKEY));
            Assert.All(KeyInput.CreateInputs(VK_A, new UInt16[0]), i => Assert.Equal(0u, i.u.ki.dwFlags & KeyInput.KEYEVENTF_EXTENDEDKEY));
        }

        [Fact]
        public void InputHasTheSizeSendInputExpects()
        {
            Assert.Equal(IntPtr.Size == 8 ? 40 : 28, Marshal.SizeOf(typeof(KeyInput.INPUT)));
        }
    }
}
