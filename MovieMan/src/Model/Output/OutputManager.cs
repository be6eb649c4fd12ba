#region

using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using log4net;
using MovieMan.Settings;
using MovieMan.View;
using MovieMan.ViewModel;

#endregion

namespace MovieMan.Model.Output
{
    /// <summary>
    /// Owns the user's output scripts and reads and writes them as XML at the configured script
    /// path.
    /// </summary>
    public class OutputManager
    { 
        #region Singleton

        /// <summary>
        ///     Gets the output manager, creates new instance if none yet exists.
        /// </summary>
        /// <value>
        ///     The output manager.
        /// </value>
        public static OutputManager Current
        {
            // Lazy creation without locking, so first access is meant to come from one thread; the
            // first access also loads scripts from disk.
            get { return singleton ?? (singleton = new OutputManager(false)); }
        }

       

        /// <summary>
        ///     Initializes a new instance of the <see cref="OutputManager" /> class. Configure access to singleton class.
        /// </summary>
        private OutputManager(bool suppressInitialLoad)
        {
            // Scripts is created before Load so Load can clear and fill it.
            Scripts = new ObservableCollection<OutputScript>();

            if (!suppressInitialLoad)
            {
                Load();
            }
        }

        /// <summary>
        ///     The single instance of the <see cref="OutputManager" /> class.
        /// </summary>
        private static OutputManager singleton;
        private static readonly ILog Logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        #endregion

        #region Properties

        /// <summary>
        ///     Gets the list of output scripts.
        /// </summary>
        public ObservableCollection<OutputScript> Scripts
        {
            get;
            private set;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Concrete action types the XmlSerializer must know to read and write polymorphic actions;
        /// a new action type must be added here or its scripts fail to serialize.
        /// </summary>
        private static readonly Type[] Actions = new []{ typeof(WriteToTextFileAction), typeof(FileTransferAction), typeof(ArtworkTransferAction) };
        /// <summary>
        /// Built once on first use: each serializer built with extra types generates an assembly
        /// that is never unloaded.
        /// </summary>
        private static XmlSerializer serializer;
        /// <summary>
        ///     Loads the output scripts from the default location.
        /// </summary>
        public void Load()
        {
            try
            {
                var path = ReadonlyData.Data.ScriptPath;
                // A missing file leaves the current scripts unchanged and raises no message.
                if (File.Exists(path))
                {
                    var ser = serializer ?? (serializer = new XmlSerializer(typeof(ScriptList), Actions));
                    ScriptList doc;
                    using (var stream = File.Open(path, FileMode.Open, FileAccess.Read))
                    using (var reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                    {
                        // The document is fully read before Scripts is touched, so a malformed
                        // file leaves the existing list intact.
                        doc = (ScriptList) ser.Deserialize(reader);
                    }

                    // Clear happens only after a successful read, so a bad file never empties the
                    // list.
                    Scripts.Clear();
                    foreach (var script in doc)
                    {
                        Scripts.Add(script);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("Loading user scripts failed.", e);
                // Load failures are reported with a short message that clears itself after 30
                // seconds, unlike Save, which opens an error prompt.
                Controller.Current.MessageQueue.AddMessage(new Message("Loading user scripts failed, see the log for details.") { AutoDeleteTime = TimeSpan.FromSeconds(30) }, false);
            }
        }

        /// <summary>
        ///     Saves the output scripts to the default location.
        /// </summary>
        public void Save()
        {
            try
            {
                var path = ReadonlyData.Data.ScriptPath;

                var ser = serializer ?? (serializer = new XmlSerializer(typeof (ScriptList), Actions));
                // FileMode.Create truncates the existing file, so a failure mid-write can leave a
                // partial script file.
                using (var stream = File.Open(path, FileMode.Create))
                {
                    ser.Serialize(stream, new ScriptList(Scripts));
                }
            }
            catch (Exception e)
            {
                Logger.Error("Saving user scripts failed.", e);
                UserPromtHelper.Current.PromptError("Error", "Saving user scripts failed:\n" + e);
            }
        }

        /// <summary>
        ///     Appends the default scripts to the list of user scripts.
        /// </summary>
        public void AddDefaultScripts()
        {
            // Adds the shared static instances, not copies, and skips null entries; calling it
            // twice adds the same objects again.
            foreach (var defaultScript in OutputScripts.DefaultScripts.Where(defaultScript => defaultScript != null))
            {
                Scripts.Add(defaultScript);
            }
        }
        #endregion


        /// <summary>
        /// A named list type gives the XmlSerializer a concrete root type; the parameterless
        /// constructor is required for deserialization.
        /// </summary>
        public class ScriptList : System.Collections.Generic.List<OutputScript>
        {
            public ScriptList(System.Collections.Generic.IEnumerable<OutputScript> scripts) : base(scripts)
            {
            }

            // For serialization
            public ScriptList()
            {
            }
        }
    }
}
