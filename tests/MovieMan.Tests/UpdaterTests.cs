using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using FenraNix.Updater;
using Xunit;

namespace MovieMan.Tests
{
    /// <summary>J55: ProgramUpdaterBase checks a version document served on 127.0.0.1.</summary>
    public class UpdaterTests
    {
        private class Updater : ProgramUpdaterBase
        {
            private readonly string url;
            private readonly Version current;
            /// <summary>
            /// SetResult throws if the task is already complete, so each Updater instance serves
            /// exactly one check.
            /// </summary>
            public readonly TaskCompletionSource<bool> UpdateAvailable = new TaskCompletionSource<bool>();
            public Updater(string url, Version current) { this.url = url; this.current = current; }
            protected override string GetVersionDocumentUrl() { return url; }
            protected override Version GetCurrentVersion() { return current; }
            protected override void OnUpdateAvailable() { UpdateAvailable.SetResult(true); }
            protected override void OnProgramUpToDate() { UpdateAvailable.SetResult(false); }
        }

        [Fact]
        public void CheckForUpdatesComparesPublishedVersionWithCurrent()
        {
            // Port 0 makes the system pick a free port; only its number is kept, for the
            // HttpListener prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            var listener = new HttpListener();
            // HttpListener prefixes must end in "/", which the URL built above does.
            listener.Prefixes.Add(url);
            listener.Start();
            try
            {
                // Only the trailing letter differs from the served version, so the letter takes
                // part in the comparison.
                Assert.True(Check(listener, url, new ProgramUpdaterBase.Version(1, 2, 3, 4, 'a')));
                Assert.False(Check(listener, url, new ProgramUpdaterBase.Version(1, 2, 3, 4, 'b')));
            }
            finally
            {
                listener.Close();
            }
        }

        private static bool Check(HttpListener listener, string url, ProgramUpdaterBase.Version current)
        {
            var updater = new Updater(url, current);
            // The wait for a request starts before the check, so served.Result blocks until the
            // updater's request arrives.
            var served = listener.GetContextAsync();
            updater.CheckForUpdates();
            var ctx = served.Result;
            // The body ends in a line break, so the updater must tolerate trailing whitespace.
            byte[] body = Encoding.ASCII.GetBytes("1.2.3.4b\r\n");
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
            // The check fails after 20 seconds instead of hanging if neither callback fires.
            Assert.True(updater.UpdateAvailable.Task.Wait(TimeSpan.FromSeconds(20)));
            return updater.UpdateAvailable.Task.Result;
        }
    }
}
