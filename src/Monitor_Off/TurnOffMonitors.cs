using System.Runtime.InteropServices;

namespace Monitor_Off
{
    /// <summary>
    /// Asks Windows, through the given window, to turn the monitors off or start the screen saver.
    /// </summary>
    class TurnOffMonitors
    {
        const int WM_SYSCOMMAND = 0x0112;
        const int SC_MONITORPOWER = 0xF170;
        const int SC_SCREENSAVE = 0xF140;
        const int MONITOR_OFF = 2;

        [DllImport("user32.dll")]
        static extern int SendMessage(int hWnd, int Msg, int wParam, int lParam);
        [DllImport("user32.dll")]
        static extern bool LockWorkStation();

        public void ShutDown(int hwnd, bool lockWorkstation)
        {
            if (lockWorkstation)
            {
                LockWorkStation();
            }
            SendMessage(hwnd, WM_SYSCOMMAND, SC_MONITORPOWER, MONITOR_OFF);
        }

        public void StartScreenSaver(int hwnd)
        {
            SendMessage(hwnd, WM_SYSCOMMAND, SC_SCREENSAVE, 0);
        }
    }
}
