/*
 * Checks each start that the command line selects, either in process through Run.Main, whose steps
 * answer the windows that open, or as a child process through Run.Exe, where the exit code and the
 * user32 calls reported on standard error are checked. Each test gets new home and data folders
 * from Run, so the agreement and settings in local data start fresh every time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static Monitor_Off.Tests.Run;

namespace Monitor_Off.Tests
{
    /// <summary>
    /// The starts that Program.cs reads from its command line.
    /// </summary>
    public class ProgramTests
    {
        static readonly string[] PlainStart = new string[0];

        [Fact]
        public void Agreement_DeclineEndsTheStart_AcceptIsSavedAndTheStartGoesOn()
        {
            using (Run run = new Run())
            {
                string shown = null;
                // Declining ends with 0 after showing the agreement text from the resources, and
                // the refusal is still written to monoff.cfg.
                Assert.Equal(0, Main(PlainStart, On("DisplayText", f => { shown = Control<TextBox>(f, "txtText").Text; Press(f, "btnDecline"); })));
                Assert.Equal(Properties.Resources.EULA, shown);
                Assert.Contains("<EULA>False</EULA>", run.Config());

                // After accepting, the same plain start goes on to the main window.
                Assert.Equal(0, Main(PlainStart, On("DisplayText", f => Press(f, "btnAccept")), On("Main", f => f.Close())));
                Assert.Contains("<EULA>True</EULA>", run.Config());
            }
        }

        [Fact]
        public void Eula_ResetsTheAgreement()
        {
            using (Run run = new Run())
            {
                run.Accept();
                Assert.Equal(0, Exe(null, "/eula").Item1);
                Assert.Contains("<EULA>False</EULA>", run.Config());
                // After /eula resets the flag, a plain start asks for the agreement again.
                Assert.Equal(0, Main(PlainStart, On("DisplayText", f => Press(f, "btnDecline"))));
            }
        }

        [Fact]
        public void SaveLocal_WritesTheSettingsBesideTheExe()
        {
            // Folder is the build output shared by every test, so the file written here is deleted
            // in finally.
            string besideExe = Path.Combine(Folder, "monoff.cfg");
            using (new Run())
            using (Process program = Process.Start("mono", "\"" + Path.Combine(Folder, "Monitor_Off.exe") + "\" /savelocal"))
            {
                try
                {
                    // Polls every 100 ms for up to 20 s until the file exists and holds its
                    // closing root element, so a half-written file isn't read.
                    for (int wait = 0; wait < 20000 && !(File.Exists(besideExe) && File.ReadAllText(besideExe).Contains("</Alsalio>")); wait += 100)
                    {
                        Thread.Sleep(100);
                    }
                    Assert.Contains("<SaveSettingsInProgramFolder>True</SaveSettingsInProgramFolder>", File.ReadAllText(besideExe));
                }
                finally
                {
                    // The started program is killed here whether or not it has already ended.
                    program.Kill();
                    File.Delete(besideExe);
                }
            }
        }

        static void TurnsOff(bool locks, params string[] args)
        {
            Tuple<int, string> run = Exe(null, args);
            Assert.Equal(0, run.Item1);
            Assert.Contains("user32: monitors off\n", run.Item2);
            // Locking is recognised only when its line comes right before the monitors going off,
            // the order in which TurnOffMonitors.ShutDown makes the two calls.
            Assert.Equal(locks, run.Item2.Contains("user32: workstation locked\nuser32: monitors off\n"));
        }

        [Fact]
        public void Off_WaitsOrCountsDown_ThenTurnsTheMonitorsOff()
        {
            using (Run run = new Run())
            {
                run.Accept();
                TurnsOff(true, "/off", "0", "1", "1");
                TurnsOff(false, "/off", "1", "1", "0");
                // These arguments bring up the ShutDown window; cancelling it ends the program
                // with 1 instead of 0.
                Assert.Equal(1, Main(new[] { "/off", "1", "5", "0" }, On("ShutDown", f => Press(f, "btnCancel"))));
                // A non-numeric argument also ends with 1.
                Assert.Equal(1, Exe(null, "/off", "a", "1", "1").Item1);
                // Negative arguments are raised to 0.
                TurnsOff(false, "/off", "-1", "-5", "0");
            }
        }

        [Fact]
        public void PlainStartWithoutTray_CountsDownAndConfigureOpensTheMainWindow()
        {
            using (Run run = new Run())
            {
                run.Accept();
                // Outside the tray with a 7 second delay, a plain start shows the countdown window
                // at 7 with a Configure button that leads to the main window.
                Settings settings = Settings();
                settings.bRunInTray = false;
                settings.iDelayToOff = 7;
                settings.Save();

                Assert.Equal(0, Main(PlainStart,
                    On("ShutDown", f => { Assert.Equal("7", Control<Label>(f, "lblSeconds").Text); Assert.True(Control<Button>(f, "btnConfigure").Visible); Press(f, "btnConfigure"); }),
                    On("Main", f => { Assert.Equal(FormWindowState.Normal, f.WindowState); f.Close(); })));
            }
        }

        [Fact]
        public void TrayStartAndConfig_OpenTheMainWindowAtItsSavedPlace()
        {
            using (Run run = new Run())
            {
                run.Accept();
                // The saved position 120, 130 is expected both for the tray start, where the
                // notify icon is shown, and for /config.
                Settings settings = Settings();
                settings.bMinimizeOnStartup = true;
                settings.iPosX = 120;
                settings.iPosY = 130;
                settings.Save();

                // Minimized is not seen here: without a window manager, X keeps the window normal.
                Assert.Equal(0, Main(PlainStart, On("Main", f =>
                {
                    Assert.True(Field<NotifyIcon>(f, "notifyIcon").Visible);
                    Assert.Equal(new System.Drawing.Point(120, 130), f.Location);
                    f.Close();
                })));
                Assert.Equal(0, Main(new[] { "/config" }, On("Main", f =>
                {
                    Assert.Equal(FormWindowState.Normal, f.WindowState);
                    Assert.Equal(new System.Drawing.Point(120, 130), f.Location);
                    f.Close();
                })));
            }
        }

        [Fact]
        public void RunningWindow_ShowsItselfAndEndsOnTheOtherInstancesMessages()
        {
            using (Run run = new Run())
            {
                run.Accept();
                Assert.Equal(0, Main(new[] { "/config" }, On("Main", f =>
                {
                    // The hidden window is expected to be shown again and restored to Normal by
                    // the show message, and the close message ends the program with 0.
                    f.Hide();
                    Send(f, PrivateMessaging.WM_MPOSHOWWINDOW);
                    Assert.True(f.Visible);
                    Assert.Equal(FormWindowState.Normal, f.WindowState);
                    Send(f, PrivateMessaging.WM_MPOCLOSEWINDOW);
                })));
                // With no instance running, /closeall is expected to return 0.
                Assert.Equal(0, Main(new[] { "/closeall" }));
            }
        }

        [Fact]
        public void AddToStartup_WritesOrRemovesTheRunValue()
        {
            using (Run run = new Run())
            {
                // Mono keeps the CurrentUser registry as folders and values.xml files under the
                // home, so creating the Run key's folder lets the child process write into it.
                string key = Path.Combine(run.Home, ".mono", "registry", "CurrentUser", "software", "microsoft", "windows", "currentversion", "run");
                Directory.CreateDirectory(key);
                Assert.Equal(0, Exe(null, "/addtostartup", "0").Item1);
                Assert.Contains(">" + Path.Combine(Folder, "Monitor_Off.exe") + "</value>", File.ReadAllText(Path.Combine(key, "values.xml")));
                // Argument 0 adds the exe's path as a value and 1 removes it; any other argument
                // gives exit code 1.
                Assert.Equal(0, Exe(null, "/addtostartup", "1").Item1);
                Assert.DoesNotContain("Monitor Off", File.ReadAllText(Path.Combine(key, "values.xml")));
                Assert.Equal(1, Exe(null, "/addtostartup", "x").Item1);
            }
        }

        [Fact]
        public void Updated_DeletesTheFile_ThisVersionAsksForTheAgreementAgain()
        {
            using (Run run = new Run())
            {
                run.Accept();
                // GetVersion gives the running build's version; an older version on /updated only
                // shows a message, while this one asks for the agreement again.
                string version = new Main().GetVersion();
                string downloaded = Path.Combine(run.Home, "update.exe");
                File.WriteAllText(downloaded, "");
                Assert.Equal(0, Main(new[] { "/updated", "0.0.1", downloaded }, On("MessageBoxForm", f => f.Close()), On("Main", f => f.Close())));
                // The downloaded file is expected to be deleted in both cases.
                Assert.False(File.Exists(downloaded));

                File.WriteAllText(downloaded, "");
                Assert.Equal(0, Main(new[] { "/updated", version, downloaded },
                    On("MessageBoxForm", f => f.Close()),
                    On("DisplayText", f => Press(f, "btnAccept")),
                    On("Main", f => { Assert.Equal(FormWindowState.Normal, f.WindowState); f.Close(); })));
                Assert.False(File.Exists(downloaded));
            }
        }
    }
}
