/*
 * Sends a window message through user32's SendMessage, which waits until the target window has
 * handled it, and returns the window's int reply.
 */
using System.Runtime.InteropServices;

namespace PriviTia.COM
{
    /// <summary>
    /// Sends window messages through user32.
    /// </summary>
    public class MessageHelper
    {
        [DllImport("user32.dll")]
        private static extern int SendMessage(int hWnd, int msg, int wParam, int lParam);

        public int sendWindowsMessage(int hWnd, int msg, int wParam, int lParam)
        {
            return SendMessage(hWnd, msg, wParam, lParam);
        }
    }
}
