/*
 * Parses the command line and picks one action for the process: add or remove its per-user Run
 * registry entry, close running copies, reset licence acceptance, turn monitors off after a delay,
 * or show the countdown and configuration windows. Settings is loaded once, from the location
 * chosen by the first argument, and the later branches read it. The licence check runs before any
 * window or /off action, so every path past it needs accepted terms. A named mutex, shared with
 * CloseAll, lets only one process run the configuration window; any other copy broadcasts a
 * private window message instead. The return value is 0 on success, and 1 on bad arguments or a
 * cancelled countdown.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using Microsoft.Win32;

namespace Monitor_Off
{
    static class Program
    {
        [STAThread]
        static int Main(string[] argz)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The save-location switch only counts as the first argument, so it cannot be combined
            // with another first-position command such as /config; without it, AUTO is passed to
            // Settings.
            Settings.LOCATION savemode = Settings.LOCATION.AUTO;
            bool bUpdated = false;
            if (argz.Length > 0 && argz[0].ToLower() == "/savelocal")
            {
                savemode = Settings.LOCATION.FORCE_APPFOLDER;
            }
            else if (argz.Length > 0 && argz[0].ToLower() == "/savedefault")
            {
                savemode = Settings.LOCATION.FORCE_APPDATA;
            }

            // /closeall and /addtostartup return before Settings is constructed, so they neither
            // read nor write the configuration.
            if (argz.Length > 0 && argz[0].ToLower() == "/closeall")
            {
                CloseAll();
                return 0;
            }
            
            else if(argz.Length >= 2 && argz[0].ToLower() == "/addtostartup")
            {
                try
                {
                    // argz[1] must parse as an integer; a parse failure or any exception from the
                    // registry call falls through to return 1. For example, "/addtostartup 0" adds
                    // the Run entry and "/addtostartup 1" removes it.
                    SetStartWithWindows(int.Parse(argz[1]));
                    return 0;
                }
                catch (Exception)
                {
                }
                return 1;
            }

            Settings configuration = new Settings(savemode, Application.StartupPath);

            //Reset EULA acceptance
            if (argz.Length > 0 && argz[0].ToLower() == "/eula")
            {
                configuration.EULA = false;
                configuration.Save();
                return 0;
            }

            if (argz.Length >= 3 && argz[0].ToLower() == "/updated")
            {
                //Wait 200ms
                Thread.Sleep(200);
                //Delete downloaded file (was used by updater)
                System.IO.File.Delete(argz[2]);

                // A throwaway Main form is created only to read its version string, then disposed.
                Main tempWin = new Main();
                string version = tempWin.GetVersion();
                tempWin.Dispose();
                tempWin = null;
                if (argz[1] == version)
                {
                    // Clearing EULA forces the licence dialog below to show again, and bUpdated
                    // later skips the countdown and the start-minimized setting.
                    configuration.EULA = false;
                    configuration.Save();
                    bUpdated = true;
                    MessageBox.Show("Monitor Off Utility has been updated to version " + version + ".  Press 'OK' to continue.", "Monitor Off Utility", MessageBoxButtons.OK);
                }
                else
                {
                    MessageBox.Show("The update failed.  Press 'OK' to continue.", "Monitor Off Utility", MessageBoxButtons.OK);
                }
            }

            if (!configuration.EULA)
            {
                DisplayText EULAWindow = new DisplayText(Monitor_Off.Properties.Resources.EULA, "Alsalio Monitor Off Utility - End User Licence Agreement", System.Drawing.Color.White, System.Drawing.Color.Black, 550, 400, DisplayText.BOXTYPE.EULA);
                EULAWindow.StartPosition = FormStartPosition.CenterScreen;
                // Declining returns 0 without saving, so the dialog appears again on the next
                // launch.
                if (EULAWindow.ShowDialog() == DialogResult.OK)
                {
                    configuration.EULA = true;
                    configuration.Save();
                }
                else
                {
                    return 0;
                }
                EULAWindow.Dispose();
            }

            //show configuration
            if (argz.Length > 0 && argz[0].ToLower() == "/config")
            {
                // The mutex is requested with initial ownership; new_instance is false when
                // another process already holds the name, and then this copy only broadcasts
                // WM_MPOSHOWWINDOW to all top-level windows and exits.
                bool new_instance;
                //check if already exists
                Mutex mutex = new Mutex(true, @"Alsalio_Monitor_Off[878FE5-5D67-7F65]", out new_instance);

                if (!new_instance)
                {
                    //if exists, activate running instance
                    PrivateMessaging.PostMessage(
                      (IntPtr)PrivateMessaging.HWND_BROADCAST,
                       PrivateMessaging.WM_MPOSHOWWINDOW,
                      IntPtr.Zero, IntPtr.Zero);

                    mutex.Close();

                    return 0;
                }
                Main mainWindow = new Main();
                mainWindow.SetDesktopLocation(configuration.iPosX, configuration.iPosY);
                mainWindow.WindowState = FormWindowState.Normal;
                // The mutex stays owned for the whole message loop and is released only after the
                // window closes, which is what CloseAll waits for.
                Application.Run(mainWindow);
                mainWindow.Dispose();
                mutex.Close();
                return 0;
            }

            else if (argz.Length >= 4 && argz[0].ToLower() == "/off")
            {
                // /off takes three integers: mode, seconds and lock; any non-integer returns 1
                // before clamping.
                int mode = 0, seconds = 0, lock_ = 0;
                bool lock_workstation = false;

                //Get Command-line arguments
                try
                {
                    //mode argument: 0=delay without countdown; 1=countdown window
                    mode = int.Parse(argz[1]);
                    //seconds argument: 0-99
                    seconds = int.Parse(argz[2]);
                    //lock argument: 0=no; 1=yes
                    lock_ = int.Parse(argz[3]);
                }
                catch (Exception)
                {
                    return 1;
                }

                //Safe-guard arguments
                if (mode < 0)
                {
                    mode = 0;
                }
                else if (mode > 1)
                {
                    mode = 1;
                }

                // Out-of-range values are clamped rather than rejected: "/off 5 150 -2" runs as
                // mode 1, 99 seconds, no lock.
                if (seconds < 0)
                {
                    seconds = 0;
                }
                else if (seconds > 99)
                {
                    seconds = 99;
                }

                // Any lock value of 1 or more locks the workstation.
                if (lock_ <= 0)
                {
                    lock_workstation = false;
                }
                else if (lock_ >= 1)
                {
                    lock_workstation = true;
                }
                
                //Execute without countdown window
                if (mode == 0)
                {
                    //Sleep for "seconds" number of seconds
                    Thread.Sleep(seconds * 1000);

                    //Turn off monitors
                    Form f = new Form();
                    // The Form is never shown; it exists only to supply a window handle, passed as
                    // an int, to TurnOffMonitors.ShutDown.
                    TurnOffMonitors instance = new TurnOffMonitors();
                    instance.ShutDown(f.Handle.ToInt32(), lock_workstation);
                    f.Dispose();
                    f = null;

                    return 0;
                }

                //Delayed with countdown
                ShutDown shutDownWindow = new ShutDown(seconds, false, lock_workstation);
                // Mode 1 runs the countdown window as the message loop; the process exits with 1
                // when that window ends with Cancel, otherwise 0.
                shutDownWindow.TopMost = true;
                Application.Run(shutDownWindow);

                if (shutDownWindow.DialogResult == DialogResult.Cancel)
                {
                    return 1;
                }
                return 0;
            }

            //not in tray mode: show countdown, then configuration if requested
            if (!configuration.bRunInTray && !bUpdated)
            {
                // Default launch outside tray mode and not just after an update: the countdown
                // uses the stored delay and lock settings, and the configuration window opens
                // afterwards only when GetConfigStatus reports it was requested.
                ShutDown shutDownWindow = new ShutDown(configuration.iDelayToOff, true, configuration.bLockWorkstation);
                shutDownWindow.TopMost = true;
                Application.Run(shutDownWindow);
                if(shutDownWindow.GetConfigStatus())
                {
                    bool new_instance;
                    //check if already exists
                    Mutex mutex = new Mutex(true, @"Alsalio_Monitor_Off[878FE5-5D67-7F65]", out new_instance);

                    // Same single-instance guard as /config; the countdown window is disposed here
                    // because this path returns early.
                    if (!new_instance)
                    {
                        //if exists, activate running instance
                        PrivateMessaging.PostMessage(
                          (IntPtr)PrivateMessaging.HWND_BROADCAST,
                           PrivateMessaging.WM_MPOSHOWWINDOW,
                          IntPtr.Zero, IntPtr.Zero);

                        mutex.Close();
                        shutDownWindow.Dispose();
                        return 0;
                    }
                    Main mainWindow = new Main();
                    mainWindow.SetDesktopLocation(configuration.iPosX, configuration.iPosY);
                    mainWindow.WindowState = FormWindowState.Normal;
                    Application.Run(mainWindow);
                    mainWindow.Dispose();
                    mutex.Close();
                }
            }
            else
            {
                // Tray mode, or the first start after an update: the configuration window always
                // runs, behind the same mutex guard.
                bool new_instance;
                //check if already exists
                Mutex mutex = new Mutex(true, @"Alsalio_Monitor_Off[878FE5-5D67-7F65]", out new_instance);

                if (!new_instance)
                {
                    //if exists, activate running instance
                    PrivateMessaging.PostMessage(
                      (IntPtr)PrivateMessaging.HWND_BROADCAST,
                       PrivateMessaging.WM_MPOSHOWWINDOW,
                      IntPtr.Zero, IntPtr.Zero);

                    mutex.Close();

                    return 0;
                }
                Main mainWindow = new Main();
                mainWindow.SetDesktopLocation(configuration.iPosX, configuration.iPosY);
                // Right after an update the window opens normal even when minimize-on-startup is
                // set.
                if (configuration.bMinimizeOnStartup && !bUpdated)
                {
                    mainWindow.WindowState = FormWindowState.Minimized;
                }
                else
                {
                    mainWindow.WindowState = FormWindowState.Normal;
                }
                Application.Run(mainWindow);
                mainWindow.Dispose();
                mutex.Close();
            }

            return 0;
        }

        /// <summary>
        /// Each pass tries to create the mutex; while another process holds it, this broadcasts
        /// WM_MPOCLOSEWINDOW and waits 500 ms before checking again. It returns once this process
        /// obtains the mutex as a new instance, releasing it at once.
        /// </summary>
        private static void CloseAll()
        {
            bool close = false;
            while(!close)
            {
                bool new_instance;
                //check if already exists
                Mutex mutex = new Mutex(true, @"Alsalio_Monitor_Off[878FE5-5D67-7F65]", out new_instance);

                if (!new_instance)
                {
                    // The handle is closed before posting so that, once the other process releases
                    // the mutex, no handle from this loop keeps the name alive and the next pass
                    // can see new_instance as true.
                    mutex.Close();
                    //if exists, close running instance
                    PrivateMessaging.PostMessage(
                      (IntPtr)PrivateMessaging.HWND_BROADCAST,
                       PrivateMessaging.WM_MPOCLOSEWINDOW,
                      IntPtr.Zero, IntPtr.Zero);

                    Thread.Sleep(500);
                }
                else
                {
                    mutex.Close();
                    close = true;
                }
            }
        }

        /// <summary>
        /// Value 0 writes the executable path under the per-user Run key, so Windows starts the
        /// program at logon; any other value deletes that entry, with false meaning no error if it
        /// is absent. Exceptions from either call are swallowed.
        /// </summary>
        static void SetStartWithWindows(int value)
        {
            RegistryKey rk = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            if (value == 0)
            {
                try
                {
                    rk.SetValue("Alsalio Monitor Off Utility", Application.ExecutablePath);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                try
                {
                    rk.DeleteValue("Alsalio Monitor Off Utility", false);
                }
                catch (Exception)
                {
                }
            }
            rk.Close();
        }
    }
}
