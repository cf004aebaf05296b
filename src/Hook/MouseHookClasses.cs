using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;

namespace BELMENIA.Hook
{
    /// <summary>
    /// 鼠标消息枚举。
    /// </summary>
    public enum MouseMessage
    {
        /// <summary>
        /// 鼠标移动。
        /// </summary>
        Move = 512,

        /// <summary>
        /// 左键单击。
        /// </summary>
        LDown = 513,

        /// <summary>
        /// 左键松开。
        /// </summary>
        LUp = 514,

        /// <summary>
        /// 右键单击。
        /// </summary>
        RDown = 516,

        /// <summary>
        /// 右键松开。
        /// </summary>
        RUp = 517,

        /// <summary>
        /// 中键按下。
        /// </summary>
        MDown = 519,

        /// <summary>
        /// 中键松开。
        /// </summary>
        MUp = 520,

        /// <summary>
        /// 滚轮滚动。
        /// </summary>
        Wheel = 522,

        /// <summary>
        /// XBUTTON键按下。
        /// </summary>
        XDown = 523,

        /// <summary>
        /// XBUTTON键松开。
        /// </summary>
        XUp = 524
    }

    /// <summary>
    /// 鼠标 HOOK 回调数据结构。
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct MsLlHookStruct
    {
        /// <summary>
        /// 有关点击处的坐标。
        /// </summary>
        public Point pt;

        /// <summary>
        /// 有关滚轮滚动的信息。
        /// </summary>
        public Int32 mouseData;

        /// <summary>
        /// 事件标志。
        /// </summary>
        public Int32 flags;

        /// <summary>
        /// 这一消息的时间戳。
        /// </summary>
        public Int32 time;

        /// <summary>
        /// 与消息有关的附加信息。
        /// </summary>
        public IntPtr dwExtraInfo;
    }

    /// <summary>
    /// 指定一个枚举用于指示滚轮的滚动方向。
    /// </summary>
    public enum WheelDirection
    {
        /// <summary>
        /// 向前滚。
        /// </summary>
        Forward = 1,

        /// <summary>
        /// 向后滚。
        /// </summary>
        Backword = -1

    }

}
