using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Drawing;

namespace BELMENIA.Hook
{
    /// <summary>
    /// Derives from CancelEventArgs so a handler can set Cancel to stop the mouse message from
    /// being passed further along.
    /// </summary>
    public class LowLevelMouseHookedEventArgs : CancelEventArgs
    {
        private MouseMessage message;
        private Point pt;
        private int mouseData;
        private bool injected;
        private int time;
        private IntPtr extraInfo;
        private WheelData wheelData;

        internal LowLevelMouseHookedEventArgs(MouseMessage arg_message, ref MsLlHookStruct hookStruct)
        {
            message = arg_message;
            pt = hookStruct.pt;
            // The wheel delta is carried in the high word of mouseData; the arithmetic shift keeps
            // its sign, so backward rotation stays negative.
            mouseData = hookStruct.mouseData >> 16;
            // Bit 0 of the flags marks input that was injected rather than coming from a real
            // device.
            injected = (hookStruct.flags & 1) != 0;
            time = hookStruct.time;
            extraInfo = hookStruct.dwExtraInfo;
            // WheelData exists only for wheel messages; for every other message it is null.
            if (message == MouseMessage.Wheel) wheelData = new WheelData(mouseData);
            else wheelData = null;
        }

        public MouseMessage MouseMessage{get {return message;}}
        public Point MousePoint{get {return pt;}}
        public int MouseData { get { return mouseData; } }
        public bool IsInjected { get { return injected; } }
        public int Time { get { return time; } }
        public IntPtr ExtraInfo { get { return extraInfo; } }
        public WheelData WheelData { get { return wheelData; } }
    }

    public class WheelData
    {
        private const int WHEEL_DELTA = 120;
        private int delta;

        public WheelData(int arg_delta) { delta = arg_delta; }
        /// <summary>
        /// Always the magnitude; the sign is reported separately by Direction.
        /// </summary>
        public int Delta{get{if(0<=delta)return delta; return -delta;}}
        public WheelDirection Direction { get { if (0 <= delta)return WheelDirection.Forward; return WheelDirection.Backword; } }
        /// <summary>
        /// Whole notches only, e.g. a delta of 240 gives 2 and a delta of 60 gives 0.
        /// </summary>
        public int RotateNumber { get { return Delta / WHEEL_DELTA; } }
        public bool IsClicked { get { if (delta == -1)return true; return false; } }
    }

    /// <summary>
    /// Wraps a system-wide WH_MOUSE_LL hook that raises LowLevelMouseHooked for each mouse message.
    /// </summary>
    public class LowLevelMouseHook
    {
        // ハンドル(ポインタ)アンマネージドのウィンドウ等の識別子を格納。
        private IntPtr idHook = IntPtr.Zero;

        private const int WH_MOUSE_LL = 14;

        /// <summary>
        /// The delegate is kept in a field so the garbage collector does not free it while native
        /// code still calls it through the hook.
        /// </summary>
        private LowLevelMouseProc mouseProcDelegate;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int hookType, LowLevelMouseProc mouseProc, IntPtr hInstance, uint threadId);
        [DllImport("user32.dll", SetLastError = true)]
        private static extern int CallNextHookEx(IntPtr idHook, int nCode, MouseMessage message, ref MsLlHookStruct hookStruct);
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnhookWindowsHookEx(IntPtr idHook);

        /// <summary>マウスが操作された場合に呼び出されます</summary>
        public event LowLevelMouseHookedEventHandler LowLevelMouseHooked;
        public IntPtr HookID { get { return idHook; } }

        private delegate int LowLevelMouseProc(int nCode, MouseMessage message, ref MsLlHookStruct hookStruct);

        /// <summary>
        /// Removes the hook if the object is collected without MouseUnhook having been called.
        /// </summary>
        ~LowLevelMouseHook()
        {
            MouseUnhook();
        }

        /// <summary>マウスフックをセットします</summary>
        public bool MouseHook()
        {
            // Only one hook per instance; a second call while one is set returns false and changes
            // nothing.
            if (IntPtr.Zero != idHook) return false;

            mouseProcDelegate = new LowLevelMouseProc(MouseProc);

            // SetWindowsHookEx でフックプロシージャのウィンドウハンドルを登録し、後で使用するために応答のハンドルを保存
            idHook = SetWindowsHookEx(LowLevelMouseHook.WH_MOUSE_LL, mouseProcDelegate,
                Marshal.GetHINSTANCE(typeof(LowLevelMouseHook).Module), 0);

            // A zero handle means SetWindowsHookEx failed and no events will be raised.
            if (IntPtr.Zero != idHook) return true;
            return false;
        }

        /// <summary>マウスフックをセットします</summary>
        /// <param name="handler">マウスフックされた際に発生するイベントのハンドラ</param>
        public bool MouseHook(LowLevelMouseHookedEventHandler handler)
        {
            // The handler is added even when setting the hook fails, so it stays attached in that
            // case.
            LowLevelMouseHooked += handler;
            return MouseHook();
        }

        /// <summary>マウスフックを解除します</summary>
        public bool MouseUnhook()
        {
            if (IntPtr.Zero != idHook)
            {
                UnhookWindowsHookEx(idHook);
                // Clearing the handle lets MouseHook be called again later and makes repeated
                // unhook calls return false.
                idHook = IntPtr.Zero;
                return true;
            }
            return false;
        }

        private int MouseProc(int nCode, MouseMessage message, ref MsLlHookStruct hookStruct)
        {
            // ハンドラでメッセージを処理していいのかチェックする
            if (0 <= nCode)
            {
                LowLevelMouseHookedEventArgs e = new LowLevelMouseHookedEventArgs(message, ref hookStruct);
                OnLowLevelMouseHooked(e);
                // A nonzero return stops the message, so other hooks and the target window never
                // see it.
                if (e.Cancel) return -1;
            }
            return CallNextHookEx(idHook, nCode, message, ref hookStruct);
        }

        protected void OnLowLevelMouseHooked(LowLevelMouseHookedEventArgs e)
        {
            if (LowLevelMouseHooked != null) LowLevelMouseHooked(e);
        }
    }
}
