/*
 * Drives the main window in process through Run.Main, whose steps act on each window as it opens,
 * then reads monoff.cfg back through Run.Settings to check what the program stored. Each test
 * accepts the agreement first, so a /config start goes straight to the main window. Non-public
 * members are reached by reflection: OnClick for check boxes, the configuration field, the tray
 * icon's click handler, and WndProc through Run.Send for hotkey messages.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using static Monitor_Off.Tests.Run;

namespace Monitor_Off.Tests
{
    /// <summary>
    /// The main window's settings, tray icon and hotkeys.
    /// </summary>
    public class MainTests
    {
        /// <summary>
        /// Sent with the hotkey's id as wParam.
        /// </summary>
        const int WM_HOTKEY = 0x0312;

        static void Click(Control control)
        {
            // CheckBox has no PerformClick, so the protected OnClick is called; with the default
            // AutoCheck it toggles Checked like a user click and raises the Click event that the
            // window handles.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { System.EventArgs.Empty });
        }

        [Fact]
        public void SettingsWindow_SavesTheChangedSettingsAndItsPosition()
        {
            using (Run run = new Run())
            {
                run.Accept();
                // Close to tray without run in tray: closing the window ends the program.
                Assert.Equal(0, Main(new[] { "/config" }, On("Main", f =>
                {
                    Control<NumericUpDown>(f, "numDelay").Value = 25;
                    Control<CheckBox>(f, "chkCloseToTray").Checked = true;
                    Control<CheckBox>(f, "chkRunInTray").Checked = false;
                    Control<CheckBox>(f, "chkHotKey").Checked = true;
                    // The asserts expect index 2 of the first modifier list to be stored as 1, and
                    // the second modifier, left alone, as -1.
                    Control<ComboBox>(f, "cmbHotKeyMod1").SelectedIndex = 2;
                    Control<ComboBox>(f, "cmbHotKeyLetter").SelectedItem = "M";
                    Press(f, "btnSave");
                    // The window is moved after Save, so the saved position 200, 210 can only come
                    // from closing the window.
                    f.Location = new Point(200, 210);
                    f.Close();
                })));
                Settings saved = Settings();
                Assert.Equal(25, saved.iDelayToOff);
                Assert.True(saved.bCloseToTray);
                Assert.False(saved.bRunInTray);
                Assert.True(saved.bHotKeyEnabled);
                Assert.Equal(1, saved.HotKeyMod1);
                Assert.Equal(-1, saved.HotKeyMod2);
                Assert.Equal('M', saved.HotKeyLetter);
                Assert.Equal(new Point(200, 210), new Point(saved.iPosX, saved.iPosY));
            }
        }

        [Fact]
        public void SaveLocationBox_GoesBackWhenTheFolderCannotBeWritten_ElseMovesTheFile()
        {
            using (Run run = new Run())
            {
                run.Accept();
                // The window's settings are pointed at a program folder of the test's own.
                string folder = Path.Combine(run.Home, "program");
                // A directory takes the name monoff.cfg.test in the folder, so no file of that
                // name can be created there; the test counts on this making the folder unwritable
                // to the program.
                string probe = Path.Combine(folder, "monoff.cfg.test");
                Directory.CreateDirectory(probe);
                Assert.Equal(0, Main(new[] { "/config" },
                    On("Main", f =>
                    {
                        // The form's private configuration is swapped for one bound to the test
                        // folder, so the check box moves settings to or from that folder.
                        typeof(Main).GetField("configuration", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(f, new Settings(Monitor_Off.Settings.LOCATION.AUTO, folder));
                        CheckBox box = Control<CheckBox>(f, "chkSaveInProgramFolder");
                        Click(box);
                        // The failed move puts the box back unchecked and writes no monoff.cfg;
                        // the MessageBoxForm step closes the window it opens.
                        Assert.False(box.Checked);
                        Assert.False(File.Exists(Path.Combine(folder, "monoff.cfg")));
                        // With the directory gone, the same click now succeeds and the moved file
                        // records the program-folder choice.
                        Directory.Delete(probe);
                        Click(box);
                        Assert.True(box.Checked);
                        Assert.Contains("<SaveSettingsInProgramFolder>True</SaveSettingsInProgramFolder>", File.ReadAllText(Path.Combine(folder, "monoff.cfg")));
                        f.Close();
                    }),
                    On("MessageBoxForm", f => f.Close())));
            }
        }

        [Fact]
        public void TrayIcon_ClickFollowsRunConfigOnTrayClick_CloseHidesToTray_ExitEnds()
        {
            using (Run run = new Run())
            {
                run.Accept();
                Assert.Equal(0, Main(new[] { "/config" },
                    On("Main", f =>
                    {
                        MethodInfo trayClick = typeof(Main).GetMethod("notifyIcon_MouseClick", BindingFlags.NonPublic | BindingFlags.Instance);
                        object[] leftClick = { null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) };
                        Control<CheckBox>(f, "chkCloseToTray").Checked = true;
                        Press(f, "btnSave");
                        // With close to tray saved, closing only hides the window and the program
                        // keeps running.
                        f.Close();
                        Assert.False(f.Visible);
                        trayClick.Invoke(f, leftClick);
                        Assert.True(f.Visible);

                        // Once tray clicks no longer open the settings, the left click opens the
                        // ShutDown window, whose step presses Cancel; mnuExit then ends the
                        // program with 0.
                        Control<CheckBox>(f, "chkRunConfigOnTrayClick").Checked = false;
                        Press(f, "btnSave");
                        trayClick.Invoke(f, leftClick);
                        Field<ToolStripMenuItem>(f, "mnuExit").PerformClick();
                    }),
                    On("ShutDown", f => Press(f, "btnCancel"))));
            }
        }

        [Fact]
        public void Hotkeys_AreRegistered_TurnOffOrStartTheScreenSaver_AndAreCounted()
        {
            using (Run run = new Run())
            {
                run.Accept();
                Settings settings = Settings();
                settings.iDelayToOff = 0;
                settings.bLockWorkstation = true;
                // Delay 0 and locking on make hotkey 1 act at once and lock as well, so each of
                // the three counters is expected to reach 1.
                settings.bHotKeyEnabled = settings.bSSHotKeyEnabled = true;
                settings.HotKeyLetter = 'M';
                settings.SSHotKeyMod1 = 1;
                settings.SSHotKeyLetter = 'S';
                settings.Save();
                // Exe stops the /config run once the second registration appears; the screen saver
                // hotkey, set with SSHotKeyMod1 1, is expected with modifiers 2.
                Assert.Contains("user32: hotkey 1 registered (modifiers 0, key M)\nuser32: hotkey 2 registered (modifiers 2, key S)\n", Exe("hotkey 2 registered", "/config").Item2);

                Assert.Equal(0, Main(new[] { "/config" }, On("Main", f =>
                {
                    Send(f, WM_HOTKEY, 1);
                    Send(f, WM_HOTKEY, 2);
                    Assert.Equal("Monitors turned off: 1    Workstation locked: 1    Screen saver started: 1", Control<Label>(f, "lblStats").Text);
                    f.Close();
                })));
                // Read from monoff.cfg, so closing the window is expected to have saved the
                // counters.
                Settings counted = Settings();
                Assert.Equal(1, counted.iStats_MonitorOff);
                Assert.Equal(1, counted.iStats_LockSystem);
                Assert.Equal(1, counted.iStats_StartScreenSaver);
            }
        }
    }
}
