// Stand-in for Media Center's main window: a window procedure registered through user32 (the
// stand-in in stubs/user32) that carries out WM_MC_COMMAND messages.
using System;
using System.Runtime.InteropServices;

namespace MediaCenter
{
    internal static class Window
    {
        private const int WM_MC_COMMAND = 0x8338;
        private const int GWL_WNDPROC = -4;

        private delegate int WindowProcedure(int hWnd, int msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowLong(int hWnd, int nIndex, IntPtr newLong);

        // Kept in a field so the delegate lives as long as the registration.
        private static readonly WindowProcedure _procedure = Procedure;
        private static int _handle;

        internal static int Handle
        {
            get
            {
                if (_handle == 0)
                {
                    _handle = 0x10000 + System.Diagnostics.Process.GetCurrentProcess().Id % 0x10000;
                    SetWindowLong(_handle, GWL_WNDPROC, Marshal.GetFunctionPointerForDelegate(_procedure));
                }
                return _handle;
            }
        }

        private static int Procedure(int hWnd, int msg, int wParam, int lParam)
        {
            if (msg != WM_MC_COMMAND)
            {
                return 0;
            }
            LibraryFile.RunCommand(wParam, lParam);
            return 1;
        }
    }
}
