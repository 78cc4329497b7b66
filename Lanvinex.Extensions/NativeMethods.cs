/*
 * Declares the Win32 calls from user32, gdi32 and wtsapi32 that the extension methods reach
 * through P/Invoke. They fall into a few groups: window style and placement, capturing screen
 * pixels through device contexts, sending and posting messages, following and attaching input
 * across threads, finding and restoring top-level windows, and reading the current session's user
 * name. Several come in acquire/release pairs, and each pair must be closed in order: GetWindowDC
 * with ReleaseDC, CreateCompatibleDC with DeleteDC, CreateCompatibleBitmap with DeleteObject, and
 * WTSQuerySessionInformationW with WTSFreeMemory.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;

namespace Lanvinex.Extensions
{
    /// <summary>
    /// Declarações das funções do Windows (user32, gdi32 e wtsapi32) usadas pelas extensões
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// A zero server handle makes the WTS calls act on the local machine.
        /// </summary>
        internal static readonly IntPtr WTS_CURRENT_SERVER_HANDLE = IntPtr.Zero;

        /// <summary>
        /// WTS_INFO_CLASS value that asks WTSQuerySessionInformationW for the user name of the
        /// session.
        /// </summary>
        internal const int WTS_USER_NAME = 5;

        internal enum ShowWindowCommands
        {
            /// <summary>
            /// SW_RESTORE: ShowWindow brings a minimized or maximized window back to its normal
            /// size and position.
            /// </summary>
            Restore = 9
        }

        /// <summary>
        /// Sequential layout keeps the four ints in the Win32 RECT order, so GetWindowRect fills
        /// them correctly; reordering the fields would swap coordinates.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// Callback for EnumThreadWindows; returning false stops the enumeration early.
        /// </summary>
        internal delegate bool EnumThreadDelegate(IntPtr hWnd, IntPtr lParam);

        /// <summary>
        /// These are the 32-bit forms, so a value that does not fit in an int is cut.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        internal static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        internal static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        [DllImport("user32.dll")]
        internal static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll")]
        internal static extern bool GetWindowRect(IntPtr hWnd, ref RECT rect);

        [DllImport("user32.dll")]
        internal static extern IntPtr GetWindowDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        internal static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        internal static extern IntPtr CreateCompatibleDC(IntPtr hDC);

        [DllImport("gdi32.dll")]
        internal static extern IntPtr CreateCompatibleBitmap(IntPtr hDC, int nWidth, int nHeight);

        /// <summary>
        /// Returns the object that was selected before, which has to be selected back before the DC
        /// is deleted.
        /// </summary>
        [DllImport("gdi32.dll")]
        internal static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

        [DllImport("gdi32.dll")]
        internal static extern bool BitBlt(IntPtr hObject, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hObjectSource, int nXSrc, int nYSrc, CopyPixelOperation dwRop);

        [DllImport("gdi32.dll")]
        internal static extern bool DeleteDC(IntPtr hDC);

        [DllImport("gdi32.dll")]
        internal static extern bool DeleteObject(IntPtr hObject);

        [DllImport("user32.dll")]
        internal static extern int GetGuiResources(IntPtr hProcess, int uiFlags);

        [DllImport("user32.dll")]
        internal static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// With a StringBuilder the window writes text into the buffer, so its capacity must be set
        /// before the call.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, int wParam, StringBuilder lParam);

        [DllImport("user32.dll")]
        internal static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        internal static extern bool PostThreadMessage(uint threadId, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        internal static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        /// <summary>
        /// This overload returns the thread id as an IntPtr, the type AttachThreadInput takes; pass
        /// IntPtr.Zero when the process id is not needed.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern IntPtr GetWindowThreadProcessId(IntPtr hWnd, IntPtr ProcessId);

        [DllImport("user32.dll")]
        internal static extern bool AttachThreadInput(IntPtr idAttach, IntPtr idAttachTo, bool fAttach);

        [DllImport("user32.dll")]
        internal static extern bool EnumThreadWindows(uint dwThreadId, EnumThreadDelegate lpfn, IntPtr lParam);

        [DllImport("user32.dll")]
        internal static extern IntPtr GetFocus();

        /// <summary>
        /// nMaxCount counts the terminating null, so it should not exceed the builder's capacity.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32.dll")]
        internal static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        internal static extern IntPtr GetParent(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        internal static extern bool ShowWindow(IntPtr hWnd, ShowWindowCommands nCmdShow);

        [DllImport("user32.dll")]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// On success ppBuffer points to memory owned by wtsapi32, which must be released with
        /// WTSFreeMemory after reading it.
        /// </summary>
        [DllImport("wtsapi32.dll", CharSet = CharSet.Unicode)]
        internal static extern bool WTSQuerySessionInformationW(IntPtr hServer, int sessionId, int wtsInfoClass, out IntPtr ppBuffer, out IntPtr pBytesReturned);

        [DllImport("wtsapi32.dll")]
        internal static extern void WTSFreeMemory(IntPtr pMemory);
    }
}
