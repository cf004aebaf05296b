using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace BELMENIA.BaseComponent
{
    /// <summary>
    /// Sends key strokes to the foreground window through user32 SendInput, as a real keyboard
    /// would.
    /// </summary>
    public static class KeyInput
    {
        #region 定数

        private const UInt32 INPUT_KEYBOARD = 1;
        internal const UInt32 KEYEVENTF_EXTENDEDKEY = 0x0001;
        internal const UInt32 KEYEVENTF_KEYUP = 0x0002;

        /// <summary>
        /// The keys on the board that are extended keys on a real keyboard: Left, Up, Right, Down,
        /// Delete, Win and Apps. Without the flag Windows takes an arrow for the number-pad key.
        /// </summary>
        private static readonly UInt16[] EXTENDED_KEYS = new UInt16[] { 0x25, 0x26, 0x27, 0x28, 0x2E, 0x5B, 0x5D };

        #endregion 定数

        #region Windows関数

        /// <summary>
        /// Only its size matters: it is the largest member of the INPUT union.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct MOUSEINPUT
        {
            public Int32 dx;
            public Int32 dy;
            public UInt32 mouseData;
            public UInt32 dwFlags;
            public UInt32 time;
            public IntPtr dwExtraInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct KEYBDINPUT
        {
            public UInt16 wVk;
            public UInt16 wScan;
            public UInt32 dwFlags;
            public UInt32 time;
            public IntPtr dwExtraInfo;
        }

        [StructLayout(LayoutKind.Explicit)]
        internal struct INPUTUNION
        {
            [FieldOffset(0)]
            public MOUSEINPUT mi;
            [FieldOffset(0)]
            public KEYBDINPUT ki;
        }

        /// <summary>
        /// 28 bytes in a 32-bit process and 40 in a 64-bit one; SendInput refuses any other size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct INPUT
        {
            public UInt32 type;
            public INPUTUNION u;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern UInt32 SendInput(UInt32 nInputs, INPUT[] pInputs, int cbSize);

        #endregion Windows関数

        /// <summary>
        /// キーを押して離す
        /// </summary>
        public static void SendKeyInput(UInt16 arg_virtualKey)
        {
            SendKeyInputWithModifier(arg_virtualKey, new UInt16[0]);
        }

        /// <summary>
        /// 修飾キーを押したままキーを押して離す。全てを一度のSendInputで送るので、実キーの入力が間に入らない
        /// </summary>
        public static void SendKeyInputWithModifier(UInt16 arg_virtualKey, UInt16[] arg_modifierKeys)
        {
            INPUT[] inputs = CreateInputs(arg_virtualKey, arg_modifierKeys);
            SendInput((UInt32)inputs.Length, inputs, Marshal.SizeOf(typeof(INPUT)));
        }

        /// <summary>
        /// Each modifier down in the order given, the key down and up, then the modifiers up in
        /// reverse order.
        /// </summary>
        internal static INPUT[] CreateInputs(UInt16 arg_virtualKey, UInt16[] arg_modifierKeys)
        {
            List<INPUT> inputs = new List<INPUT>();

            foreach (UInt16 modifierKey in arg_modifierKeys)
            {
                inputs.Add(CreateInput(modifierKey, 0));
            }
            inputs.Add(CreateInput(arg_virtualKey, 0));
            inputs.Add(CreateInput(arg_virtualKey, KEYEVENTF_KEYUP));
            for (int i = arg_modifierKeys.Length - 1; 0 <= i; i--)
            {
                inputs.Add(CreateInput(arg_modifierKeys[i], KEYEVENTF_KEYUP));
            }

            return inputs.ToArray();
        }

        private static INPUT CreateInput(UInt16 arg_virtualKey, UInt32 arg_flags)
        {
            INPUT input = new INPUT();
            input.type = INPUT_KEYBOARD;
            input.u.ki.wVk = arg_virtualKey;
            input.u.ki.dwFlags = arg_flags;
            if (Array.IndexOf(EXTENDED_KEYS, arg_virtualKey) != -1)
            {
                input.u.ki.dwFlags |= KEYEVENTF_EXTENDEDKEY;
            }
            return input;
        }
    }
}
