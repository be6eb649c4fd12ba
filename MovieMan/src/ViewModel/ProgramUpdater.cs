/*
 * Checks for a newer program version in the background and reports the result to the user. The
 * single instance owns one BackgroundWorker whose work is PerformCheck, and CheckForUpdates starts
 * it only when no check is already running. PerformCheck downloads a short version text, parses it
 * with the nested Version type and compares it with CurrentVersion. A newer remote version
 * produces a clickable message that opens the download page; otherwise a short up-to-date note is
 * queued. Any failure during download or parsing is logged and not shown.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;

namespace MovieMan.ViewModel
{
    public class ProgramUpdater
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Created by the Updater getter on first access and reused for every later access.
        /// </summary>
        private static ProgramUpdater instance;
        /// <summary>
        /// One worker is reused for all checks, so its IsBusy state is what keeps checks from
        /// overlapping.
        /// </summary>
        private readonly BackgroundWorker worker;
        public const string ExplorerUrl = "http://downloads.example/download.php?file=me.msi";

        private const string NewVersionUrl = "https://www.updates.example/software/movieman/update";
        /// <summary>
        /// Opened through Process.Start when the user clicks the new-version message.
        /// </summary>
        private const string ProgramUrl = "https://www.updates.example/software/movieman/download";
        /// <summary>
        /// Any remote version that compares greater than this value triggers the download message.
        /// </summary>
        public static readonly Version CurrentVersion = new Version(2, 1, 0, 0, 'a');

        /// <summary>
        /// The constructor is private, so instances come only from Updater. PerformCheck is wired
        /// to DoWork and therefore runs on a worker thread, not on the caller's thread.
        /// </summary>
        private ProgramUpdater()
        {
            worker = new BackgroundWorker { WorkerSupportsCancellation = true };
            worker.DoWork += (s, a) => PerformCheck();
        }

        public static ProgramUpdater Updater
        { get { return instance ?? (instance = new ProgramUpdater()); } }

        /// <summary>
        /// The busy check is needed because RunWorkerAsync throws InvalidOperationException when
        /// called while the worker is still running. A repeated request during a check is simply
        /// dropped.
        /// </summary>
        public void CheckForUpdates()
        {
            if (!worker.IsBusy)
            {
                worker.RunWorkerAsync();
            }
        }

        private void PerformCheck()
        {
            try
            {
                // Network errors, a malformed version text (int.Parse throws FormatException) and
                // an empty response (Last throws) all end up in the catch below.
                using (var client = new WebClient())
                using (var reader = new StreamReader(client.OpenRead(NewVersionUrl)))
                {
                    var result = reader.ReadToEnd();
                    // Trim removes the surrounding whitespace and line breaks that the response
                    // may carry, so that FromString starts at a digit.
                    result = result.Trim();
                    var otherVersion = Version.FromString(result);
                    // The comparison uses Version's > operator, which compares the five parts in
                    // order through CompareTo.
                    if (otherVersion > CurrentVersion)
                    {
                        var message = new Message("A new version is available. Click here to download.", () => Process.Start(ProgramUrl));
                        Controller.Current.MessageQueue.AddMessage(message, false);
                    }
                    else
                    {
                        // Equal and older remote versions both land here. The note removes itself
                        // after five seconds.
                        Controller.Current.MessageQueue.AddMessage(new Message("The program is up to date.") { AutoDeleteTime = TimeSpan.FromSeconds(5) }, true);
                    }
                }
            }
            catch (Exception x)
            {
                // The failure is only written to the log, so the user sees no message at all when
                // the check fails.
                Logger.Error("Updater error:", x);
            }
        }

        /// <summary>
        /// A version made of four integers and one trailing character. Its ordering compares the
        /// parts from left to right, and its equality and hash code cover the same five parts.
        /// </summary>
        public class Version : IComparable
        {
            public Version(int first, int second, int third, int fourth, char last)
            {
                First = first;
                Second = second;
                Third = third;
                Fourth = fourth;
                Last = last;
            }

            private int First { get; set; }
            private int Second { get; set; }
            private int Third { get; set; }
            private int Fourth { get; set; }
            private char Last { get; set; }

            public static Version FromString(string s)
            {
                var first = new string(s.TakeWhile(x => char.IsDigit(x)).ToArray());
                s = s.Remove(0, s.IndexOf('.') + 1).Trim();
                var second = new string(s.TakeWhile(x => char.IsDigit(x)).ToArray());
                s = s.Remove(0, s.IndexOf('.') + 1).Trim();
                var third = new string(s.TakeWhile(x => char.IsDigit(x)).ToArray());
                s = s.Remove(0, s.IndexOf('.') + 1).Trim();
                var fourth = new string(s.TakeWhile(x => char.IsDigit(x)).ToArray());
                var last = s.Last();
                return new Version(int.Parse(first), int.Parse(second), int.Parse(third), int.Parse(fourth), last);
            }

            /// <summary>
            /// The operators call methods on their left operand, so that operand must not be null.
            /// </summary>
            public static bool operator >(Version first, Version second)
            { return first.CompareTo(second) > 0; }

            public static bool operator <(Version first, Version second)
            { return first.CompareTo(second) < 0; }

            public static bool operator ==(Version first, Version second)
            { return first.Equals(second); }

            public static bool operator !=(Version first, Version second)
            { return !first.Equals(second); }

            public override string ToString()
            {
                return string.Format("{0}.{1}.{2}.{3} {4}", First, Second, Third, Fourth, Last);
            }

            /// <summary>
            /// Null is never equal. Any other object is cast to Version, so passing a non-Version
            /// object throws InvalidCastException instead of returning false.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj))
                {
                    return false;
                }
                if (ReferenceEquals(this, obj))
                {
                    return true;
                }
                var other = (Version)obj;
                return other.First == First && other.Second == Second && other.Third == Third && other.Fourth == Fourth && other.Last == Last;
            }

            public int CompareTo(object obj)
            {
                if (!(obj is Version))
                {
                    return -1;
                }

                var other = (Version)obj;
                var result = First.CompareTo(other.First);
                if (result == 0)
                {
                    result = Second.CompareTo(other.Second);
                }
                if (result == 0)
                {
                    result = Third.CompareTo(other.Third);
                }
                if (result == 0)
                {
                    result = Fourth.CompareTo(other.Fourth);
                }
                if (result == 0)
                {
                    result = Last.CompareTo(other.Last);
                }
                return result;
            }

            /// <summary>
            /// Hashes the same five fields that Equals compares, so equal versions get equal
            /// hashes. The unchecked block lets the multiplications by 397 wrap around instead of
            /// throwing.
            /// </summary>
            public override int GetHashCode()
            {
                unchecked
                {
                    int hashCode = First;
                    hashCode = (hashCode * 397) ^ Second;
                    hashCode = (hashCode * 397) ^ Third;
                    hashCode = (hashCode * 397) ^ Fourth;
                    hashCode = (hashCode * 397) ^ Last.GetHashCode();
                    return hashCode;
                }
            }
        }
    }
}
