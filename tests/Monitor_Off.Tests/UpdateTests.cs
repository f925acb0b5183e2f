/*
 * Serves update answers from an HttpListener on a free loopback port and runs three checks in
 * turn: an older version gets the update and downloads its file, an equal version gets none, and
 * once the listener has stopped the check reports an error. ProgramUpdate answers through events,
 * which all feed one blocking queue so the test thread can wait for each answer in order.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Alsalio.Update;
using Xunit;

namespace Monitor_Off.Tests
{
    /// <summary>
    /// ProgramUpdate as Main uses it, against a local HTTP listener that has version
    /// 2.0.0.0 and its file, and answers without whitespace between the elements.
    /// </summary>
    public class UpdateTests
    {
        /// <summary>
        /// Shared by every check; the update info and the download completion arrive here in the
        /// order they are raised.
        /// </summary>
        static readonly BlockingCollection<UPDATEINFO> answers = new BlockingCollection<UPDATEINFO>();

        static ProgramUpdate CheckForUpdate(string address, string version, string saveTo)
        {
            ProgramUpdate update = new ProgramUpdate(address, saveTo, version, "Monitor_Off");
            update.OnUpdateInfo += answers.Add;
            update.OnDownloadComplete += answers.Add;
            update.CheckForUpdate();
            return update;
        }

        static UPDATEINFO Answer()
        {
            UPDATEINFO info;
            // Waits up to 20 s, so a check that never raises an event fails instead of hanging.
            Assert.True(answers.TryTake(out info, 20000), "ProgramUpdate did not answer");
            return info;
        }

        [Fact]
        public void OlderVersion_GetsTheUpdateAndItsFile_EqualVersionNone_UnreachableServerAnError()
        {
            // Port 0 lets the system pick a free port, which is released at once so the
            // HttpListener can take it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string server = "http://localhost:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            string saveTo = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".exe");
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(server);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    // Stopping the listener makes GetContext throw, which ends this thread.
                    try { context = listener.GetContext(); }
                    catch (HttpListenerException) { return; }
                    string body = context.Request.Url.AbsolutePath == "/file" ? "new program"
                        : "<Update><UpdateAvailable>" + (new Version(context.Request.QueryString["version"]) < new Version("2.0.0.0"))
                        + "</UpdateAvailable><Version>2.0.0.0</Version><Date>2026-12-01</Date><UpdateFile>" + server + "file</UpdateFile><Info>Faster</Info></Update>";
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            try
            {
                ProgramUpdate update = CheckForUpdate(server + "update", "1.0.0.0", saveTo);
                UPDATEINFO older = Answer();
                Assert.True(older.Available);
                Assert.Equal("2.0.0.0", older.Version);
                Assert.Equal(new DateTime(2026, 12, 1), older.Date);
                Assert.Equal("Faster", older.Details);
                update.DownloadUpdateFile();
                // The second answer comes from OnDownloadComplete.
                Assert.True(Answer().filedownloaded);
                Assert.True(update.IsDownloadComplete());
                Assert.Equal("new program", File.ReadAllText(saveTo));

                CheckForUpdate(server + "update", "2.0.0.0", saveTo);
                UPDATEINFO equal = Answer();
                Assert.Equal("", equal.Error);
                Assert.False(equal.Available);
            }
            finally
            {
                listener.Stop();
                File.Delete(saveTo);
            }
            // The listener is stopped, so nothing answers on the port and the check is expected to
            // report a non-empty error.
            CheckForUpdate(server + "update", "1.0.0.0", saveTo);
            UPDATEINFO unreachable = Answer();
            Assert.NotEqual("", unreachable.Error);
            Assert.False(unreachable.Available);
        }
    }
}
