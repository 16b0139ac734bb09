/*
 * Puts an existing native window, given by its handle, into the WPF element tree through HwndHost.
 * When WPF builds the host, the window is reparented under the host's parent handle; when WPF
 * destroys the host, the window is left as it is. The class also declares user32 calls for moving,
 * cursor position, window rectangle, mouse capture and focus, along with the POINT and RECT
 * layouts they fill.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace GartaVia.Player
{
    /// <summary>
    /// プレイヤーエンジンのGLウィンドウをWPFの要素ツリーに載せるホスト
    /// </summary>
    public class ClassWin32 : System.Windows.Interop.HwndHost
    {
        /// <summary>
        /// Handle given by the caller; this class neither creates nor destroys the window behind
        /// it.
        /// </summary>
        private readonly IntPtr _hwnd;

        public ClassWin32(IntPtr hwnd)
        {
            _hwnd = hwnd;
        }

        /// <summary>
        /// ホストしているウィンドウのハンドル
        /// </summary>
        public IntPtr HwndHost
        {
            get { return _hwnd; }
        }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            // 別の要素（全画面ウィンドウなど）に移るたびに親を付け替える
            SetParent(_hwnd, hwndParent.Handle);
            return new HandleRef(this, _hwnd);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            // GLウィンドウはエンジンが破棄する
        }

        /// <summary>
        /// Sequential layout makes these match the Win32 POINT and RECT structs that GetCursorPos
        /// and GetWindowRect write into.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll")]
        public static extern bool MoveWindow(IntPtr hWnd, int x, int y, int width, int height, bool repaint);

        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(out POINT point);

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

        [DllImport("user32.dll")]
        public static extern IntPtr SetCapture(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();
    }
}
