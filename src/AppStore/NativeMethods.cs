/*
 * Imports the Win32 call that brings a given window handle to the foreground.
 */
using System;
using System.Runtime.InteropServices;

namespace AppStore
{
    internal static class NativeMethods
    {
        [DllImport("user32.dll")]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
