using System;
using System.Runtime.InteropServices;

namespace Monitor_Off
{
    /// <summary>
    /// Window messages that one instance of the program posts to another. Both are registered by
    /// name, so every instance gets the same numbers.
    /// </summary>
    static class PrivateMessaging
    {
        public const int HWND_BROADCAST = 0xffff;
        public static readonly int WM_MPOSHOWWINDOW = RegisterWindowMessage("WM_MPOSHOWWINDOW");
        public static readonly int WM_MPOCLOSEWINDOW = RegisterWindowMessage("WM_MPOCLOSEWINDOW");

        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);
        [DllImport("user32.dll")]
        static extern int RegisterWindowMessage(string message);
    }
}
