using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Monitor_Off.Tests
{
    /// <summary>
    /// Starts the program with a home and local application data of its own: as a child process of
    /// the built exe, or through Program's entry point while a "user" acts on each window it opens.
    /// </summary>
    class Run : IDisposable
    {
        public static readonly string Folder = Path.GetDirectoryName(typeof(Settings).Assembly.Location);
        public readonly string Home = Path.Combine(Path.GetTempPath(), "monoff-" + Guid.NewGuid().ToString("N"));

        public Run()
        {
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("HOME", Home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Home, "data"));
        }

        public void Dispose()
        {
            Directory.Delete(Home, true);
        }

        //The local settings file, under this run's local application data
        public string ConfigFile()
        {
            return Path.Combine(Home, "data", "Alsalio", "Monitor Off Utility", "monoff.cfg");
        }

        public string Config()
        {
            return File.ReadAllText(ConfigFile());
        }

        //In this process Application.StartupPath is the test host's folder
        public static Settings Settings()
        {
            return new Settings(Monitor_Off.Settings.LOCATION.AUTO, Application.StartupPath);
        }

        //Accepts the agreement in its window, on a start that then only turns the monitors off
        public void Accept()
        {
            Assert.Equal(0, Main(new[] { "/off", "0", "0", "0" }, On("DisplayText", f => Press(f, "btnAccept"))));
        }

        //Runs the built exe, stopping it once its standard error shows "until" when that is given
        public static Tuple<int, string> Exe(string until, params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(Folder, "Monitor_Off.exe") + "\" " + string.Join(" ", args));
            start.UseShellExecute = false;
            start.RedirectStandardError = true;
            using (Process process = Process.Start(start))
            {
                string error = "", line;
                while ((line = process.StandardError.ReadLine()) != null)
                {
                    error += line + "\n";
                    if (until != null && line.Contains(until))
                    {
                        process.Kill();
                        break;
                    }
                }
                Assert.True(process.WaitForExit(30000), "the program did not end");
                return Tuple.Create(process.ExitCode, error);
            }
        }

        //Runs Program's entry point on a UI thread; each step waits for the next window of its type
        //and acts on it in that window's thread
        public static int Main(string[] args, params Tuple<string, Action<Form>>[] steps)
        {
            int result = -1;
            Exception error = null;
            Thread ui = new Thread(() =>
            {
                try { result = (int)typeof(Settings).Assembly.EntryPoint.Invoke(null, new object[] { args }); }
                catch (TargetInvocationException e) { error = e.InnerException; }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Form last = null;
            foreach (var step in steps)
            {
                Form form = null;
                for (int wait = 0; form == null && error == null; wait += 50)
                {
                    Assert.True(wait < 20000, "no " + step.Item1 + " window opened");
                    Thread.Sleep(50);
                    try { form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != last && f.GetType().Name == step.Item1 && f.Visible); }
                    catch (InvalidOperationException) { }
                }
                last = form;
                form?.BeginInvoke(new Action(() =>
                {
                    try { step.Item2(form); }
                    catch (Exception e) { error = error ?? e; Application.Exit(); }
                }));
            }
            Assert.True(ui.Join(30000), "the program did not end");
            if (error != null) throw new Exception("in the program's thread", error);
            return result;
        }

        public static Tuple<string, Action<Form>> On(string window, Action<Form> act)
        {
            return Tuple.Create(window, act);
        }

        public static T Control<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        public static T Field<T>(Form form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        public static void Press(Form form, string button)
        {
            Control<Button>(form, button).PerformClick();
        }

        //Hands a window message to the form's WndProc, as Windows would
        public static void Send(Form form, int msg, int wparam = 0)
        {
            Message m = Message.Create(form.Handle, msg, (IntPtr)wparam, IntPtr.Zero);
            typeof(Form).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { m });
        }
    }
}
