/*
 * Declares three user32.dll functions for managed callers: getting the foreground window, changing
 * a window's show state and marking the process as DPI aware.
 */
using System;
using System.Runtime.InteropServices;

namespace Common
{
    public static class WinAPI
    {
        [DllImport("user32.dll")]
        public static extern int GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, IntPtr showMode);

        [DllImport("user32.dll")]
        public static extern bool SetProcessDPIAware();
    }
}
