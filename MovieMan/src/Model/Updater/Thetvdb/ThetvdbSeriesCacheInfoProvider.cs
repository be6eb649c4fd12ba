namespace MovieMan.Model.Updater.Thetvdb
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Xml;

    using MovieMan.Extensions;

    using log4net;

    /// <summary>
    /// Provides information about available cached series from the local database. These information are later
    /// used by the online parser.
    /// </summary>
    public class ThetvdbSeriesCacheInfoProvider
    {
        #region Static Fields

        /// <summary>The logger.</summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>The singleton instance.</summary>
        private static ThetvdbSeriesCacheInfoProvider instance;

        #endregion

        #region Fields

        private EventHandler seriesParserCacheChanged;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Prevents a default instance of the <see cref="ThetvdbSeriesCacheInfoProvider"/> class from being created.
        /// The constructor. Initializes all member variables.
        /// </summary>
        private ThetvdbSeriesCacheInfoProvider()
        {
            this.CachedSeries = new List<ThetvdbCachedSeries>();
            this.InvestigateCache();
        }

        #endregion

        #region Public Events

        public event EventHandler SeriesParserCacheChanged
        {
            add
            {
                EventHandler handler = this.seriesParserCacheChanged;
                EventHandler assumed;

                do
                {
                    assumed = handler;
                    EventHandler combined = (EventHandler)Delegate.Combine(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.seriesParserCacheChanged, combined, assumed);
                }
                while(assumed != handler);
            }

            remove
            {
                EventHandler handler = this.seriesParserCacheChanged;
                EventHandler assumed;

                do
                {
                    assumed = handler;
                    EventHandler combined = (EventHandler)Delegate.Remove(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.seriesParserCacheChanged, combined, assumed);
                }
                while(assumed != handler);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///  Gets the singleton instance of this class.
        /// </summary>
        public static ThetvdbSeriesCacheInfoProvider Current
        {
            get
            {
                return instance ?? (instance = new ThetvdbSeriesCacheInfoProvider());
            }
        }

        /// <summary>
        /// Gets a list of all cached series.
        /// </summary>
        public List<ThetvdbCachedSeries> CachedSeries { get; private set; }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the location of the cache from the application settings.
        /// </summary>
        private string CacheLocation
        {
            get
            {
                return Settings.ReadonlyData.Data.ThetvdbCacheLocation;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Gets the full cache path name of the desired directory, language and detail type.
        /// </summary>
        /// <param name="seriesName">The series name for the cache path.</param>
        /// <param name="fileFrontName">The language for the cache path.</param>
        /// <param name="detailKind">The type for the cache path.</param>
        /// <returns>The desired cache path.</returns>
        public static string GetCachePath(string seriesName, string fileFrontName, string detailKind, string extension, bool deleteIfExists)
        {
            seriesName = FileSystemHelper.Helper.ValidatePath(seriesName);
            string filename = string.IsNullOrEmpty(detailKind) ? $"{fileFrontName}.txt" : $"{fileFrontName}.{detailKind}.txt";
            string cachePath = Path.ChangeExtension(Path.Combine(Settings.ReadonlyData.Data.ThetvdbCacheLocation, seriesName, filename), extension);

            if(deleteIfExists && File.Exists(cachePath))
            {
                File.Delete(cachePath);
            }

            return cachePath;
        }

        /// <summary>
        /// Caches the information given by an xml file/stream.
        /// </summary>
        /// <param name="stream">The stream of bytes that are to be cached.</param>
        /// <param name="seriesName">The series name of the cached document.</param>
        /// <param name="language">The language of the cached document.</param>
        /// <param name="detailKind">The specific type of the document.</param>
        /// <returns><c>true</c> if the document was cached, otherwise <c>false</c>.</returns>
        public static bool CacheStream(Stream stream, string seriesName, string language, string detailKind, string extension)
        {
            bool result;

            try
            {
                string filename = GetCachePath(seriesName, language, detailKind, extension, false);

                using(Stream fileStream = File.Create(filename))
                {
                    stream.CopyTo(fileStream);
                    fileStream.Flush();
                    fileStream.Close();
                }

                result = true;
            }
            #if DEBUG
            catch(Exception ex)
            {
                result = false;
                Logger.Error("Error saving the file: ", ex);
                if(Debugger.IsAttached)
                {
                    throw;
                }
            }
            #else
            catch
            {
                result = false;
            }
            #endif

            return result;
        }

        /// <summary>
        /// Reloads the cached server information.
        /// </summary>
        public void ReloadCache()
        {
            this.CachedSeries.Clear();
            this.InvestigateCache();
            this.InvokeSeriesParserCacheChanged();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets all series info found in the cache.
        /// </summary>
        private void InvestigateCache()
        {
            string cacheLocation = this.CacheLocation;

            foreach(string seriesDir in Directory.GetDirectories(cacheLocation))
            {
                foreach(string seriesFile in Directory.GetFiles(seriesDir))
                {
                    if(seriesFile.EndsWith(".FullRecord.xml"))
                    {
                        string filename = Path.GetFileName(seriesFile);
                        var item = new ThetvdbCachedSeries
                                       {
                                           Name = new DirectoryInfo(seriesDir).Name,
                                           Language = filename.Remove(filename.IndexOf('.')),
                                           RecordFile = seriesFile,
                                           BannersFile = Path.Combine(Path.GetDirectoryName(seriesFile), "banners.xml")
                                       };

                        try
                        {
                            var xdoc = new XmlDocument();

                            xdoc.Load(seriesFile);
                            string idString = xdoc.SelectSingleNode("//Data/Series/id").InnerText;
                            item.Id = int.Parse(idString);
                        }
                        #if DEBUG
                        catch(Exception ex)
                        {
                            Logger.Error("Cannot open xml file for series. Id setting will fail. Filename: " + seriesFile, ex);
                        }
                        #else
                        catch
                        {
                        }
                        #endif

                        this.CachedSeries.Add(item);
                    }
                }
            }
        }
        
        private void InvokeSeriesParserCacheChanged()
        {
            EventHandler handler = this.seriesParserCacheChanged;
            if(handler != null)
            {
                handler(this, null);
            }
        }
        #endregion
    }
}
