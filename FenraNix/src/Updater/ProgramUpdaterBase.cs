/*
 * Checks in the background whether a newer program version has been published and reports the
 * result through abstract hooks that a derived class supplies. CheckForUpdates starts the worker,
 * whose DoWork runs PerformCheck on a thread-pool thread. PerformCheck downloads the text at
 * GetVersionDocumentUrl, parses it with Version.FromString and compares it with GetCurrentVersion.
 * A strictly greater published version calls OnUpdateAvailable and anything else calls
 * OnProgramUpToDate, so the hooks run on the worker's thread; an exception from downloading,
 * parsing or either hook is only logged.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using log4net;

namespace FenraNix.Updater
{
    /// <summary>
    /// Base class for program updaters.
    /// </summary>
    public abstract class ProgramUpdaterBase
    {
        private readonly BackgroundWorker worker;

        /// <summary>
        /// Constructor.
        /// </summary>
        protected ProgramUpdaterBase()
        {
            worker = new BackgroundWorker {WorkerSupportsCancellation = true};
            worker.DoWork += (s, a) => PerformCheck();
        }

        /// <summary>
        /// Starts a check for program updates asynchronously.
        /// </summary>
        public void CheckForUpdates()
        {
            // A call made while a check is still running is ignored, not queued; RunWorkerAsync on
            // a busy worker would throw.
            if (!worker.IsBusy)
            {
                worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// The document's whole content, once trimmed, must be one version string in the form
        /// FromString reads.
        /// </summary>
        protected abstract string GetVersionDocumentUrl();

        protected abstract Version GetCurrentVersion();

        /// <summary>
        /// One of this and OnProgramUpToDate is called per successful check, from the background
        /// thread, so UI work in them must be marshalled to the UI thread.
        /// </summary>
        protected abstract void OnUpdateAvailable();

        protected abstract void OnProgramUpToDate();

        private void PerformCheck()
        {
            try
            {
                using (var client = new WebClient())
                using (var reader = new StreamReader(client.OpenRead(GetVersionDocumentUrl())))
                {
                    var str = reader.ReadToEnd();
                    str = str.Trim();
                    var latest = Version.FromString(str);
                    // An equal published version counts as up to date; only a strictly greater one
                    // offers an update.
                    if (latest > GetCurrentVersion())
                    {
                        OnUpdateAvailable();
                    }
                    else
                    {
                        OnProgramUpToDate();
                    }
                }
            }
            catch (Exception ex)
            {
                // No hook is called when the check fails; the error only reaches the log.
                Logger.Error("Updater error:", ex);
            }
        }

        /// <summary>
        /// Class representing a version of the program controlled by this updater.
        /// </summary>
        public class Version : IComparable
        {
            #region Member variables

            /// <summary>
            /// Four numeric parts followed by a single trailing character, compared in that order.
            /// </summary>
            private int first;
            private int second;
            private int third;
            private int fourth;
            private char last;

            #endregion

            #region Properties

            private int First
            {
                get { return first; }
                set { first = value; }
            }

            private int Second
            {
                get { return second; }
                set { second = value; }
            }

            private int Third
            {
                get { return third; }
                set { third = value; }
            }

            private int Fourth
            {
                get { return fourth; }
                set { fourth = value; }
            }

            private char Last
            {
                get { return last; }
                set { last = value; }
            }
            #endregion
            #region Constructors

            public Version(int first, int second, int third, int fourth, char last)
            {
                First = first;
                Second = second;
                Third = third;
                Fourth = fourth;
                Last = last;
            }
            #endregion
            public static Version FromString(string s)
            {
                string firstDigits = new string(s.TakeWhile(x => Char.IsDigit(x)).ToArray());
                s = s.Remove(0, s.IndexOf('.') + 1).Trim();
                string secondDigits = new string(s.TakeWhile(x => Char.IsDigit(x)).ToArray());
                s = s.Remove(0, s.IndexOf('.') + 1).Trim();
                string thirdDigits = new string(s.TakeWhile(x => Char.IsDigit(x)).ToArray());
                s = s.Remove(0, s.IndexOf('.') + 1).Trim();
                string fourthDigits = new string(s.TakeWhile(x => Char.IsDigit(x)).ToArray());
                var last = s.Last();
                return new Version(int.Parse(firstDigits), int.Parse(secondDigits), int.Parse(thirdDigits), int.Parse(fourthDigits), last);
            }

            #region Overridden operators

            /// <summary>
            /// The ordering operators go through CompareTo, the equality operators through Equals.
            /// </summary>
            public static bool operator >(Version first, Version second)
            {
                return first.CompareTo(second) > 0;
            }

            public static bool operator <(Version first, Version second)
            {
                return first.CompareTo(second) < 0;
            }

            public static bool operator ==(Version first, Version second)
            {
                return first.Equals(second);
            }

            public static bool operator !=(Version first, Version second)
            {
                return !first.Equals(second);
            }
            #endregion

            #region Override methods

            /// <summary>
            /// <see cref="object.ToString"/>
            /// </summary>
            public override string ToString()
            {
                return String.Format("{0}.{1}.{2}.{3} {4}", First, Second, Third, Fourth, Last);
            }

            /// <summary>
            /// <see cref="object.Equals(object)"/>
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
                var o = (Version)obj;
                return o.First == First && o.Second == Second && o.Third == Third && o.Fourth == Fourth && o.Last == Last;
            }

            /// <summary>
            /// <see cref="IComparable.CompareTo"/>
            /// </summary>
            public int CompareTo(object obj)
            {
                // Anything that is not a Version, null included, makes this instance sort before
                // it.
                if (!(obj is Version))
                {
                    return -1;
                }
                var v = (Version)obj;
                var ret = First.CompareTo(v.First);
                if (ret == 0)
                {
                    ret = Second.CompareTo(v.Second);
                }
                if (ret == 0)
                {
                    ret = Third.CompareTo(v.Third);
                }
                if (ret == 0)
                {
                    ret = Fourth.CompareTo(v.Fourth);
                }
                if (ret == 0)
                {
                    ret = Last.CompareTo(v.Last);
                }
                return ret;
            }

            /// <summary>
            /// <see cref="object.GetHashCode"/>
            /// </summary>
            public override int GetHashCode()
            {
                // Unchecked lets the multiplications by 397 wrap on overflow instead of throwing;
                // the same five parts that Equals compares are mixed.
                unchecked
                {
                    int result = First;
                    result = (result * 397) ^ Second;
                    result = (result * 397) ^ Third;
                    result = (result * 397) ^ Fourth;
                    result = (result * 397) ^ Last.GetHashCode();
                    return result;
                }
            }
            #endregion
        }

        /// <summary>
        /// Used by PerformCheck to record failed checks.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
