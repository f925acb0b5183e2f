/*
 * Main window that loads Settings into its controls on Load, writes them back on Save, and
 * re-registers the two global hotkeys from the saved values. The hotkeys, the tray icon's click
 * and menu, and messages posted by another instance lead through WndProc or event handlers to
 * TurnOff, StartScreenSaver or ShowConfiguration. TurnOff and StartScreenSaver raise counters in
 * the same Settings object and save it. The configuration and update objects are created in
 * Main_Load, and the handlers use them afterwards. bExit decides whether a close hides the window
 * or ends the program.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Alsalio.Update;

namespace Monitor_Off
{
    /// <summary>
    /// The main window: it shows and saves the settings, keeps the tray icon and the hotkeys, and
    /// checks for updates.
    /// </summary>
    partial class Main : Form
    {
        /// <summary>
        /// Windows sends WM_HOTKEY with the registered id in WParam, and the two ids below tell
        /// WndProc which hotkey was pressed.
        /// </summary>
        const int WM_HOTKEY = 0x0312;
        const int HOTKEY_MONITOROFF = 1;
        const int HOTKEY_SCREENSAVER = 2;

        //Address of the update server, from the program's .config file
        static readonly string UpdateAddress = ConfigurationManager.AppSettings["UpdateAddress"];

        [DllImport("user32.dll")]
        static extern bool RegisterHotKey(IntPtr hWnd, int id, int fsModifiers, int vk);
        [DllImport("user32.dll")]
        static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        /// <summary>
        /// Created in Main_Load and read by the handlers below from then on.
        /// </summary>
        private Settings configuration;
        private ProgramUpdate update;
        /// <summary>
        /// Full path of the downloaded updater, which update_OnDownloadComplete runs once the
        /// download has completed.
        /// </summary>
        private string updateFile;
        /// <summary>
        /// Set only by the Check for updates button and cleared by the next update info, so
        /// automatic checks stay silent on errors and when there is nothing newer.
        /// </summary>
        private bool bManualUpdateCheck = false;
        /// <summary>
        /// When true, closing ends the program even if close-to-tray is on.
        /// </summary>
        private bool bExit = false;

        public Main()
        {
            InitializeComponent();
            //Modifiers: the blank item is none (-1), then Alt, Ctrl, Shift, Win
            foreach (ComboBox modifier in new ComboBox[] { cmbHotKeyMod1, cmbHotKeyMod2, cmbSSHotKeyMod1, cmbSSHotKeyMod2 })
            {
                // The item order sets the numbering: index minus one gives -1 for none and 0 to 3
                // for Alt, Ctrl, Shift and Win, which Modifiers turns into bits.
                modifier.Items.AddRange(new object[] { "", "Alt", "Ctrl", "Shift", "Win" });
            }
            //Letters: the blank item is none (' ')
            foreach (char letter in " ABCDEFGHIJKLMNOPQRSTUVWXYZ")
            {
                // Index 0 is the blank item, which btnSave_Click stores as ' '.
                cmbHotKeyLetter.Items.Add(letter.ToString());
                cmbSSHotKeyLetter.Items.Add(letter.ToString());
            }
        }

        public string GetVersion()
        {
            return typeof(Main).Assembly.GetName().Version.ToString();
        }

        private void Main_Load(object sender, EventArgs e)
        {
            // Every control, the tray icon, the hotkeys and the updater below are set from this
            // object.
            configuration = new Settings(Settings.LOCATION.AUTO, Application.StartupPath);
            numDelay.Value = configuration.iDelayToOff;
            chkLockWorkstation.Checked = configuration.bLockWorkstation;
            chkRunInTray.Checked = configuration.bRunInTray;
            chkMinimizeOnStartup.Checked = configuration.bMinimizeOnStartup;
            chkCloseToTray.Checked = configuration.bCloseToTray;
            chkRunConfigOnTrayClick.Checked = configuration.bRunConfigOnTrayClick;
            chkHotKey.Checked = configuration.bHotKeyEnabled;
            // A stored modifier of -1 (none) selects index 0, the blank item, and Ctrl (1) selects
            // index 2.
            cmbHotKeyMod1.SelectedIndex = configuration.HotKeyMod1 + 1;
            cmbHotKeyMod2.SelectedIndex = configuration.HotKeyMod2 + 1;
            // The letter is matched by its text, so ' ' selects the blank item.
            cmbHotKeyLetter.SelectedItem = configuration.HotKeyLetter.ToString();
            chkSSHotKey.Checked = configuration.bSSHotKeyEnabled;
            cmbSSHotKeyMod1.SelectedIndex = configuration.SSHotKeyMod1 + 1;
            cmbSSHotKeyMod2.SelectedIndex = configuration.SSHotKeyMod2 + 1;
            cmbSSHotKeyLetter.SelectedItem = configuration.SSHotKeyLetter.ToString();
            chkAutoUpdate.Checked = configuration.bAutomaticallyCheckForUpdates;
            chkSaveInProgramFolder.Checked = configuration.bSaveSettingsInProgramFolder;
            ShowStats();

            notifyIcon.Icon = System.Drawing.SystemIcons.Application;
            notifyIcon.Visible = configuration.bRunInTray;
            RegisterHotKeys();

            updateFile = configuration.GetSettingsFolder() + "\\MonitorOffUpdate.exe";
            update = new ProgramUpdate(UpdateAddress, updateFile, GetVersion(), "Monitor_Off");
            update.OnUpdateInfo += update_OnUpdateInfo;
            update.OnDownloadProgress += update_OnDownloadProgress;
            update.OnDownloadComplete += update_OnDownloadComplete;
            // Only the automatic check starts here, and bManualUpdateCheck stays false, so
            // update_OnUpdateInfo shows a message only when a newer version exists.
            if (configuration.bAutomaticallyCheckForUpdates)
            {
                update.CheckForUpdate();
            }
        }

        private void ShowStats()
        {
            lblStats.Text = "Monitors turned off: " + configuration.iStats_MonitorOff + "    Workstation locked: " + configuration.iStats_LockSystem + "    Screen saver started: " + configuration.iStats_StartScreenSaver;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            configuration.iDelayToOff = (int)numDelay.Value;
            configuration.bLockWorkstation = chkLockWorkstation.Checked;
            configuration.bRunInTray = chkRunInTray.Checked;
            configuration.bMinimizeOnStartup = chkMinimizeOnStartup.Checked;
            configuration.bCloseToTray = chkCloseToTray.Checked;
            configuration.bRunConfigOnTrayClick = chkRunConfigOnTrayClick.Checked;
            configuration.bHotKeyEnabled = chkHotKey.Checked;
            // Index minus one reverses the +1 from Main_Load: the blank item gives -1 (none) and
            // Alt gives 0.
            configuration.HotKeyMod1 = cmbHotKeyMod1.SelectedIndex - 1;
            configuration.HotKeyMod2 = cmbHotKeyMod2.SelectedIndex - 1;
            // The blank item stores ' ', which RegisterHotKeys treats as no hotkey.
            configuration.HotKeyLetter = cmbHotKeyLetter.SelectedIndex > 0 ? cmbHotKeyLetter.Text[0] : ' ';
            configuration.bSSHotKeyEnabled = chkSSHotKey.Checked;
            configuration.SSHotKeyMod1 = cmbSSHotKeyMod1.SelectedIndex - 1;
            configuration.SSHotKeyMod2 = cmbSSHotKeyMod2.SelectedIndex - 1;
            configuration.SSHotKeyLetter = cmbSSHotKeyLetter.SelectedIndex > 0 ? cmbSSHotKeyLetter.Text[0] : ' ';
            configuration.bAutomaticallyCheckForUpdates = chkAutoUpdate.Checked;
            configuration.Save();

            // The tray icon and the hotkeys take the new values at once, not only after a restart.
            notifyIcon.Visible = configuration.bRunInTray;
            RegisterHotKeys();
        }

        private void chkSaveInProgramFolder_Click(object sender, EventArgs e)
        {
            // CheckBox has already toggled Checked when Click fires, so Checked holds the
            // requested location. On failure it is flipped back to match where the settings still
            // are.
            if (!configuration.ChangeSaveLocation(chkSaveInProgramFolder.Checked))
            {
                chkSaveInProgramFolder.Checked = !chkSaveInProgramFolder.Checked;
                MessageBox.Show("The settings could not be moved to that folder.", "Monitor Off Utility", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Removes both hotkeys, then registers each one that is enabled and has a letter.
        /// </summary>
        private void RegisterHotKeys()
        {
            // Clearing both ids first lets a changed combination replace the old one and lets a
            // disabled hotkey go away.
            UnregisterHotKey(Handle, HOTKEY_MONITOROFF);
            UnregisterHotKey(Handle, HOTKEY_SCREENSAVER);
            if (configuration.bHotKeyEnabled && configuration.HotKeyLetter != ' ')
            {
                // An uppercase letter's char code equals its virtual-key code; for example, 'M' is
                // 0x4D.
                RegisterHotKey(Handle, HOTKEY_MONITOROFF, Modifiers(configuration.HotKeyMod1, configuration.HotKeyMod2), configuration.HotKeyLetter);
            }
            if (configuration.bSSHotKeyEnabled && configuration.SSHotKeyLetter != ' ')
            {
                RegisterHotKey(Handle, HOTKEY_SCREENSAVER, Modifiers(configuration.SSHotKeyMod1, configuration.SSHotKeyMod2), configuration.SSHotKeyLetter);
            }
        }

        //MOD_ALT=1, MOD_CONTROL=2, MOD_SHIFT=4, MOD_WIN=8, in the order of the list
        private static int Modifiers(int mod1, int mod2)
        {
            // Each index is a shift count. For Ctrl+Alt, mod1 is 1 and mod2 is 0, giving 2 | 1 =
            // 3. A value of -1 adds nothing, and choosing the same modifier twice gives a single
            // bit.
            return (mod1 < 0 ? 0 : 1 << mod1) | (mod2 < 0 ? 0 : 1 << mod2);
        }

        private void TurnOff()
        {
            // The countdown window is shown here without its Configure button (false).
            ShutDown shutDownWindow = new ShutDown(configuration.iDelayToOff, false, configuration.bLockWorkstation);
            shutDownWindow.TopMost = true;
            // The counters rise only when the countdown reached zero; Cancel leaves them
            // unchanged.
            if (shutDownWindow.ShowDialog() == DialogResult.OK)
            {
                configuration.iStats_MonitorOff++;
                if (configuration.bLockWorkstation)
                {
                    configuration.iStats_LockSystem++;
                }
                configuration.Save();
                ShowStats();
            }
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
            shutDownWindow.Dispose();
        }

        private void StartScreenSaver()
        {
            TurnOffMonitors instance = new TurnOffMonitors();
            instance.StartScreenSaver(Handle.ToInt32());
            configuration.iStats_StartScreenSaver++;
            configuration.Save();
            ShowStats();
        }

        private void ShowConfiguration()
        {
            // Show brings back a window hidden to the tray, and setting Normal undoes a minimize
            // before Activate brings the window to the front.
            Show();
            WindowState = FormWindowState.Normal;
            Activate();
        }

        private void notifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            // Right clicks are left to the tray's context menu.
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            if (configuration.bRunConfigOnTrayClick)
            {
                ShowConfiguration();
            }
            else
            {
                TurnOff();
            }
        }

        private void mnuTurnOff_Click(object sender, EventArgs e)
        {
            TurnOff();
        }

        private void mnuScreenSaver_Click(object sender, EventArgs e)
        {
            StartScreenSaver();
        }

        private void mnuConfiguration_Click(object sender, EventArgs e)
        {
            ShowConfiguration();
        }

        private void mnuExit_Click(object sender, EventArgs e)
        {
            bExit = true;
            Close();
        }

        protected override void WndProc(ref Message m)
        {
            // The message ids are registered at run time rather than being constants, so an
            // if/else chain is used instead of a switch.
            if (m.Msg == PrivateMessaging.WM_MPOSHOWWINDOW)
            {
                ShowConfiguration();
            }
            else if (m.Msg == PrivateMessaging.WM_MPOCLOSEWINDOW)
            {
                bExit = true;
                Close();
            }
            else if (m.Msg == WM_HOTKEY && m.WParam.ToInt32() == HOTKEY_MONITOROFF)
            {
                TurnOff();
            }
            else if (m.Msg == WM_HOTKEY && m.WParam.ToInt32() == HOTKEY_SCREENSAVER)
            {
                StartScreenSaver();
            }
            // Every message, handled or not, still goes on to the base WndProc.
            base.WndProc(ref m);
        }

        private void Main_FormClosing(object sender, FormClosingEventArgs e)
        {
            //The user's close hides the window to the tray; Exit and Windows' shutdown end the program
            if (!bExit && e.CloseReason == CloseReason.UserClosing && configuration.bCloseToTray && configuration.bRunInTray)
            {
                // The window is hidden only while the tray icon is on, so it stays reachable from
                // the tray.
                e.Cancel = true;
                Hide();
                return;
            }
            // A minimized or maximized window's Left and Top are not its normal place, so the
            // position is saved only in the Normal state.
            if (WindowState == FormWindowState.Normal)
            {
                configuration.iPosX = Left;
                configuration.iPosY = Top;
            }
            configuration.Save();
            // A check or download that is still running is cancelled as the program ends.
            if (update.IsBusy())
            {
                update.Cancel();
            }
        }

        private void Main_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The hotkeys belong to this window's handle, so they are released before the handle
            // goes away. Hiding the icon removes it from the tray at once.
            UnregisterHotKey(Handle, HOTKEY_MONITOROFF);
            UnregisterHotKey(Handle, HOTKEY_SCREENSAVER);
            notifyIcon.Visible = false;
        }

        private void btnCheckUpdates_Click(object sender, EventArgs e)
        {
            bManualUpdateCheck = true;
            update.CheckForUpdate();
        }

        /// <summary>
        /// An error or "no newer version" is told only when the check was asked for by hand.
        /// </summary>
        private void update_OnUpdateInfo(UPDATEINFO uinfo)
        {
            // The flag is read and cleared first, so the next report, from an automatic check, is
            // silent again.
            bool manual = bManualUpdateCheck;
            bManualUpdateCheck = false;
            // An empty Error means the check itself worked.
            if (uinfo.Error != "")
            {
                if (manual) MessageBox.Show("The update check failed: " + uinfo.Error, "Monitor Off Utility", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (!uinfo.Available)
            {
                if (manual) MessageBox.Show("There is no newer version.", "Monitor Off Utility", MessageBoxButtons.OK);
            }
            else if (MessageBox.Show("Version " + uinfo.Version + " of " + uinfo.Date.ToShortDateString() + " is available:\r\n\r\n" + uinfo.Details + "\r\n\r\nDownload it now?", "Monitor Off Utility", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                update.DownloadUpdateFile();
            }
        }

        private void update_OnDownloadProgress(int percentage, long bytesreceived, long bytestotal)
        {
            // percentage is passed straight to the bar, whose default range is 0 to 100.
            progressUpdate.Value = percentage;
        }

        /// <summary>
        /// Starts the downloaded updater and ends the program so that it can be replaced.
        /// </summary>
        private void update_OnDownloadComplete(UPDATEINFO uinfo)
        {
            // IsDownloadComplete decides whether there is a file to run. Otherwise only an error
            // is shown and the program keeps running.
            if (!update.IsDownloadComplete())
            {
                MessageBox.Show("The update could not be downloaded.", "Monitor Off Utility", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Setting bExit makes Close end the program instead of hiding it to the tray.
            Process.Start(updateFile);
            bExit = true;
            Close();
        }
    }
}
