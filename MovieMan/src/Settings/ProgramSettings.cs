using FenraNix.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml.Serialization;
using log4net;
using MovieMan.Extensions;
using MovieMan.Model;
using MovieMan.Model.Monitoring;
using MovieMan.Model.Updater;

namespace MovieMan.Settings
{
    /// <summary>
    ///     The main settings of the program.
    /// </summary>
    [Serializable]
    public class ProgramSettings : IDeepClonable<ProgramSettings>
    {
        /// <summary>  The name of the file the settings are saved in.</summary>
        private const string SettingsFile = "settings.xml";

        /// <summary>  The logger.</summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The serializer used to save/open files.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof (ProgramSettings));

        /// <summary>
        /// This is the single shared instance behind Current. It is replaced, not updated, by
        /// ReloadSettings and ResetSettings, so references taken earlier keep the old settings.
        /// </summary>
        private static ProgramSettings instance;

        /// <summary>
        ///     Gets the current instance.
        /// </summary>
        public static ProgramSettings Current
        {
            get
            {
                // This loads lazily on first access. There is no locking, so two threads that
                // arrive together could both load, and the later one replaces the instance.
                if(instance == null) ReloadSettings();
                return instance;
            }
        }

        /// <summary>
        /// The constructor is private so that code outside the class cannot create settings
        /// objects, while XmlSerializer and DeepClone can.
        /// </summary>
        private ProgramSettings()
        {
            MediaFileExtensions = new List<string>();
            MonitoredDirectories = new ObservableCollection<MonitoredDirectory>();
        }

        /// <summary>
        /// Occurs when settings have changed.
        /// </summary>
        public event EventHandler SettingsChanged;

        /// <summary>
        ///     Gets or sets the extensions of all media's files.
        /// </summary>
        /// <value>A list of extensions.</value>
        public List<string> MediaFileExtensions { get; set; }

        /// <summary>
        ///     Gets or sets the download behaviour for images.
        /// </summary>
        /// <value>The download behaviour for images.</value>
        public ArtworkDownloadBehaviour ImageDownloadLocationBehaviour { get; set; }

        /// <summary>
        ///     Gets or sets the image quality behaviour.
        /// </summary>
        /// <value>
        ///     The image quality behaviour.
        /// </value>
        public AutomaticArtworkQualityDownloadBehaviour ImageQualityDownloadBehaviour { get; set; }

        /// <summary>
        ///     Gets or sets the image quantity download behaviour, i.e. how many images of the same kind are downloaded.
        /// </summary>
        /// <value>
        ///     The image quantity download behaviour.
        /// </value>
        public AutomaticArtworkQuantityDownloadBehaviour ImageQuantityDownloadBehaviour { get; set; }

        /// <summary>
        ///     Gets or sets the image size behaviour for downloaded images.
        /// </summary>
        /// <value>The image size behaviour for downloaded images.</value>
        public ImageSize ImageDownloadSizeBehaviour { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether images are automatically downloaded.
        /// </summary>
        /// <value><c>true</c> if images are automatically downloaded; otherwise, <c>false</c>.</value>
        public bool AutomaticallyDownloadImages { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance to analyze videos on update.
        /// </summary>
        /// <value><c>true</c> if <see cref="Media.UpdateMedia(int,bool)" /> should analyze videos; otherwise, <c>false</c>.</value>
        public bool DoAnalyze { get; set; }

        /// <summary>
        ///     Gets the current search locale, like 'de-US'.
        /// </summary>
        /// <value>The current search locale.</value>
        public string WebsearchLocale { get; set; }

        /// <summary>
        ///     Gets the current websearch's language locale.
        /// </summary>
        /// <value>The current locale.</value>
        public string WebsearchImageLocale { get; set; }

        /// <summary>
        ///     Gets or sets the current series websearch's locale.
        /// </summary>
        /// <value>The current series websearch's locale.</value>
        public string SeriesWebsearchLocale { get; set; }

        /// <summary>
        ///     Gets or sets the monitored directories.
        /// </summary>
        /// <value>The monitored directories.</value>
        public ObservableCollection<MonitoredDirectory> MonitoredDirectories { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether monitoring is enabled for directories.
        /// </summary>
        /// <value><c>true</c> if the monitoring is enabled; otherwise, <c>false</c>.</value>
        public bool IsMonitoringEnabled { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether continuous monitoring is enabled for directories.
        /// </summary>
        /// <value>
        ///     <c>true</c> if continuous monitoring is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsMonitoringContinuous { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether unused artwork is deleted on item remove.
        /// </summary>
        /// <value>
        ///     <c>true</c> if unused artwork is deleted on remove; otherwise, <c>false</c>.
        /// </value>
        public bool DoDeleteUnusedArtworkOnItemRemove { get; set; }

        /// <summary>
        ///     Gets or sets the media file activation action.
        /// </summary>
        /// <value>
        ///     The file activation action.
        /// </value>
        public ActivationAction MediaFileActivationAction { get; set; }

        /// <summary>
        ///     Gets or sets the last main view for all-media lists.
        /// </summary>
        /// <value>
        ///     The last main view.
        /// </value>
        public MainViewKind LastAllMediaView { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether rating help texts should be hidden.
        /// </summary>
        /// <value>
        ///     <c>true</c> if rating help texts should be hidden; otherwise, <c>false</c>.
        /// </value>
        public bool HideRatingHelpTexts { get; set; }

        /// <summary>
        ///     Gets or sets the index file location.
        /// </summary>
        /// <value>
        ///     The index file location.
        /// </value>
        public string MediaIndexFileLocation { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether the tile view should be drawn in fast mode.
        /// </summary>
        /// <value>
        ///     <c>true</c> if the tile view should be drawn in fast mode; otherwise, <c>false</c>.
        /// </value>
        public bool FastTileViewDrawing { get; set; }

        /// <summary>
        ///     Gets or sets the VLC application path.
        /// </summary>
        /// <value>The path to the VLC application.</value>
        public string VlcPath { get; set; }

        /// <summary>
        ///     Gets or sets the size of the main window.
        /// </summary>
        /// <value>The size of the main window.</value>
        public Size MainWindowSize { get; set; }

        /// <summary>
        ///     Gets or sets the location of the main window.
        /// </summary>
        /// <value>The location of the main window.</value>
        public Point MainWindowLocation { get; set; }

        /// <summary>
        ///     Gets or sets the state of the main window.
        /// </summary>
        /// <value>The state of the main window.</value>
        public WindowState MainWindowState { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether program settings should not be saved.
        /// </summary>
        /// <value><c>true</c> if this instance should not be saved; <c>false</c> otherwise.</value>
        [XmlIgnore]
        public bool DoNotSaveSettings { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether the index file should not be saved.
        /// </summary>
        /// <value><c>true</c> if the index file should not be saved; <c>false</c> otherwise.</value>
        [XmlIgnore]
        public bool DoNotSaveIndex { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether the index is in readonly mode.
        /// </summary>
        /// <value><c>true</c> if the index is in readonly mode; <c>false</c> otherwise.</value>
        [XmlIgnore]
        public bool IndexInReadonlyMode { get; set; }

        /// <summary>
        ///     Reloads the settings.
        /// </summary>
        public static void ReloadSettings()
        {
            // open settings file
            string settingsFile;
            try
            {
                settingsFile = GetFullFileName();
                // A missing file is created empty. Deserializing an empty stream throws, and that
                // sends the first start down the recreate path below, which writes a defaults
                // file.
                if(!File.Exists(settingsFile)) File.Create(settingsFile).Close();

                using(FileStream fs = File.OpenRead(settingsFile))
                {
                    try
                    {
                        // The constructor used here is private, which XmlSerializer accepts.
                        // Properties missing from the file keep the values the constructor gives
                        // them, so MediaFileExtensions and MonitoredDirectories are never null
                        // after loading. No defaults are applied.
                        instance = (ProgramSettings) Serializer.Deserialize(fs);
                    }
                    catch (Exception e)
                    {
                        Logger.Error("Deserialization failed: {0}", e);
                        Logger.Info("Creating new settings file.");
                        // The read stream is closed first, because RecreateSettings opens the same
                        // file for writing and would otherwise hit a sharing conflict.
                        fs.Close();
                        // This runs inside the using block, so the stream is disposed again
                        // afterwards. Closing a stream that is already closed has no effect.
                        RecreateSettings();
                    }
                }
            }
            catch (Exception e)
            {
                // This is reached when the path cannot be built, the file cannot be created or
                // opened, or RecreateSettings itself throws. Defaults are then kept only in memory
                // and nothing is written.
                Logger.Error("Could not read settings: {0}", e);
                ResetSettings();
            }
        }

        /// <summary>
        ///     Resets the settings to default.
        /// </summary>
        public static void ResetSettings()
        {
            // The new instance is not written to disk here. Only RecreateSettings saves after
            // resetting.
            instance = new ProgramSettings();
            instance.ApplyDefaults();
        }

        /// <summary>
        /// Deeps the clone as <see cref="ProgramSettings"/>.
        /// </summary>
        /// <returns></returns>
        public ProgramSettings DeepClone()
        {
            // Properties marked XmlIgnore are copied as well, so a clone keeps the runtime save
            // flags.
            return new ProgramSettings
                                  {
                                      AutomaticallyDownloadImages = AutomaticallyDownloadImages,
                                      DoAnalyze = DoAnalyze,
                                      DoNotSaveIndex = DoNotSaveIndex,
                                      DoNotSaveSettings = DoNotSaveSettings,
                                      DoDeleteUnusedArtworkOnItemRemove = DoDeleteUnusedArtworkOnItemRemove,
                                      ImageDownloadLocationBehaviour = ImageDownloadLocationBehaviour,
                                      ImageDownloadSizeBehaviour = ImageDownloadSizeBehaviour,
                                      ImageQualityDownloadBehaviour = ImageQualityDownloadBehaviour,
                                      ImageQuantityDownloadBehaviour = ImageQuantityDownloadBehaviour,
                                      MainWindowSize = MainWindowSize,
                                      MediaFileExtensions = MediaFileExtensions.DeepClone(),
                                      SeriesWebsearchLocale = SeriesWebsearchLocale,
                                      WebsearchImageLocale = WebsearchImageLocale,
                                      WebsearchLocale = WebsearchLocale,
                                      MonitoredDirectories = new ObservableCollection<MonitoredDirectory>(MonitoredDirectories.Select(x => new MonitoredDirectory(x.Directory, x.AssociatedType))),
                                      IsMonitoringContinuous = IsMonitoringContinuous,
                                      IsMonitoringEnabled = IsMonitoringEnabled,
                                      MediaFileActivationAction = MediaFileActivationAction,
                                      MediaIndexFileLocation = MediaIndexFileLocation,
                                      VlcPath = VlcPath,
                                      LastAllMediaView = LastAllMediaView,
                                      FastTileViewDrawing = FastTileViewDrawing,
                                      MainWindowLocation = MainWindowLocation,
                                      MainWindowState = MainWindowState,
                                      HideRatingHelpTexts = HideRatingHelpTexts,
                                      IndexInReadonlyMode = IndexInReadonlyMode
                                  };
        }

        /// <summary>
        /// Gets the default image.
        /// </summary>
        /// <param name="kind"></param>
        /// <param name="isCover"></param>
        /// <returns></returns>
        public string GetSubstituteImage(DefaultImageKind kind, bool isCover)
        {
            // One blank placeholder, shipped beside the executable, stands in for every kind.
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "substitute.png");
        }

        /// <summary>
        ///     Invokes the settings changed event.
        /// </summary>
        public void InvokeSettingsChanged()
        {
            // The event arguments are null rather than EventArgs.Empty, so handlers must not read
            // them.
            SettingsChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        public void Save()
        {
            try
            {
                string settingsFile = GetFullFileName();
                string directory = Path.GetDirectoryName(settingsFile);
                // Creating the folder first matters because File.Create throws if the folder does
                // not exist. CreateDirectory does nothing if the folder is already there.
                Directory.CreateDirectory(directory);
                // File.Create truncates the old file before writing. If Serialize throws partway
                // through, the file is left incomplete, and the next load will then recreate it
                // from defaults.
                using (Stream s = File.Create(settingsFile))
                    Serializer.Serialize(s, this);
            }
            catch (Exception e)
            {
                // Failures are only logged. The caller cannot tell whether the save succeeded.
                Logger.Error("Could not save settings: {0}", e);
            }
        }

        /// <summary>
        /// Recreates the settings file.
        /// </summary>
        private static void RecreateSettings()
        {
            // FileMode.Create truncates an existing file to zero length before the defaults are
            // saved over it.
            File.Open(GetFullFileName(), FileMode.Create).Close();
            ResetSettings();
            // This saves through Current, which is the instance set by ResetSettings just above,
            // so it does not trigger a reload.
            Current.Save();
        }

        /// <summary>
        ///     Gets the full the filename for the settings files.
        /// </summary>
        /// <returns>The path to the file called '$SettingsFile'.</returns>
        private static string GetFullFileName()
        {
            // The path sits in the per-user local application data folder, for example
            // C:\Users\name\AppData\Local\MovieMan\settings.xml.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MovieMan",
                SettingsFile);
        }

        /// <summary>
        ///     Applies some default values.
        /// </summary>
        private void ApplyDefaults()
        {
            // Extensions are stored with their leading dot and in lower case, as Path.GetExtension
            // returns them for lower-case names.
            MediaFileExtensions = new List<string>
                                      {
                                          ".mkv", ".avi", ".mpg", ".m2v", ".xvid", ".3gp", ".dvr-ms", ".flv", ".mp4",
                                          ".wmv"
                                      };
            ImageDownloadLocationBehaviour = ArtworkDownloadBehaviour.BaseFolderWithSubfolders;
            DoAnalyze = true;
            // The search locales default to a bare language code, not a full culture name.
            WebsearchLocale = "de";
            WebsearchImageLocale = "de";
            MainWindowSize = new Size(800, 700);
            AutomaticallyDownloadImages = false;
            ImageDownloadSizeBehaviour = ImageSize.Original;
            ImageQualityDownloadBehaviour = AutomaticArtworkQualityDownloadBehaviour.FixedSizeAndBelowIfUnavailable;
            ImageQuantityDownloadBehaviour = AutomaticArtworkQuantityDownloadBehaviour.Two;
            SeriesWebsearchLocale = "de";
            MediaFileActivationAction = ActivationAction.Edit;
            MainWindowLocation = new Point(10, 10);
            MainWindowSize = new Size(700, 600);
            MainWindowState = WindowState.Normal;
            HideRatingHelpTexts = false;
            LastAllMediaView = MainViewKind.Tile;
            // The default index path sits in the same folder as settings.xml.
            MediaIndexFileLocation = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MovieMan", "library.xml");
            FastTileViewDrawing = false;
        }
    }
}
