/*
 * Supplies application-wide values through one lazily created instance reached via the static Data
 * property: file names, a fixed locale list, link strings, per-user storage folders and a table of
 * search comparison rules. The folder getters rebuild their path under the local application data
 * folder on every read and create the folder if it is missing, so reading one touches the file
 * system. Building the instance runs InitSearchCriteria, so the criteria table is filled before
 * Data first returns, and later reads of Data return that same object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MovieMan.Model;

namespace MovieMan.Settings
{
    /// <summary>
    /// The only constructor is private, so Data is the only way to obtain an instance.
    /// </summary>
    public class ReadonlyData
    {
        /// <summary>
        /// Holds the shared instance; it is null until Data is first read.
        /// </summary>
        static ReadonlyData instance;
        public static ReadonlyData Data
        {
            // The ?? assignment creates and stores the instance on the first read and returns the
            // stored one afterwards; construction also fills SearchListComparsionCriteria.
            get { return instance ?? (instance = new ReadonlyData()); }
        }

        // Const data
        public string LogFileLocation { get { return "log-file.txt"; } }       
        /// <summary>
        /// Unlike the folder getters below, this only builds the path and does not create
        /// AppDataDirectory; the folder appears only once one of the creating getters, such as
        /// CacheDirectory, has been read.
        /// </summary>
        public string ScriptPath { get { return Path.Combine(AppDataDirectory, "Scripts.xml"); } }
        /// <summary>
        /// A new list is built on every read, so a caller can add or remove entries without
        /// changing what other callers get.
        /// </summary>
        public List<string> WebsearchLocales { get { return new List<string>() {"de", "en", "fr"}; } }

        /// <summary>
        /// Resolved from the file location of the assembly holding this code, so it does not depend
        /// on the current working directory, unlike the relative LogFileLocation, which file APIs
        /// resolve against the current directory.
        /// </summary>
        public string ExecutableDirectory { get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); } }

        /// <summary>
        /// The per-user local application data folder plus a MovieMan subfolder; it is computed on
        /// each read and not created here.
        /// </summary>
        public string AppDataDirectory { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MovieMan"); } }
        public string CacheDirectory
        {
            get
            {
                // Directory.CreateDirectory also creates missing parent folders, so reading this
                // creates AppDataDirectory as well when it is absent.
                string cachedir = Path.Combine(AppDataDirectory, "Cache");                
                // The check and creation run on every read; CreateDirectory does nothing for a
                // folder that already exists, so the check only skips a needless call.
                if (!Directory.Exists(cachedir))
                    Directory.CreateDirectory(cachedir);
                return cachedir;
            }
        }
        public string ArtworkDirectory
        {
            get
            {
                // Same create-on-read pattern as CacheDirectory; TemporaryScreenshotsLocation
                // builds on this path.
                string artworkdir = Path.Combine(AppDataDirectory, "Artwork");
                if (!Directory.Exists(artworkdir))
                    Directory.CreateDirectory(artworkdir);
                return artworkdir;
            }
        }
        public string SeriesArtworkDirectory
        {
            get
            {
                // The three-part Combine gives the Series folder inside Artwork, for example
                // ...\MovieMan\Artwork\Series; creating it also creates Artwork when missing,
                // without going through ArtworkDirectory.
                string seriesartworkdir = Path.Combine(AppDataDirectory, "Artwork", "Series");
                if (!Directory.Exists(seriesartworkdir))
                    Directory.CreateDirectory(seriesartworkdir);
                return seriesartworkdir;
            }
        }
        public string ThetvdbCacheLocation
        {
            get
            {
                // A separate folder next to Cache under AppDataDirectory, not inside Cache; its
                // name contains a space.
                string thetvdbCacheLocation = Path.Combine(AppDataDirectory, "Series Cache");
                if (!Directory.Exists(thetvdbCacheLocation))
                    Directory.CreateDirectory(thetvdbCacheLocation);
                return thetvdbCacheLocation;
            }
        }
        public string TemporaryScreenshotsLocation
        {
            get
            {
                // Reading ArtworkDirectory first creates Artwork if needed, then
                // ScreenshotsTemporary is created inside it, so each read performs two existence
                // checks.
                string screenshotsdir = Path.Combine(ArtworkDirectory, "ScreenshotsTemporary");
                if (!Directory.Exists(screenshotsdir))
                    Directory.CreateDirectory(screenshotsdir);
                return screenshotsdir;
            }
        }

        /// <summary>
        /// Maps a list of property names to a list of comparison methods; only InitSearchCriteria
        /// assigns it, during construction.
        /// </summary>
        private Dictionary<List<string>, List<ComparsionMethod>> searchListComparsionCriteria;
        /// <summary>
        /// The getter hands out the same dictionary and lists to every caller, so changes made
        /// through it are seen everywhere. Keys are List&lt;string&gt; instances, which compare by
        /// reference, so indexing with a newly built list such as {"Cast", "Actors"} finds nothing;
        /// a caller must enumerate the pairs and compare the key contents.
        /// </summary>
        public Dictionary<List<string>, List<ComparsionMethod>> SearchListComparsionCriteria
        {
            get { return searchListComparsionCriteria; }
            private set { searchListComparsionCriteria = value; }
        }
        
        // For links
        public string FeedbackUrl{get { return "http://homepage.example/products/feedback.php?pid=1"; }}
        public string WebsiteUrl{get { return "http://homepage.example/"; }}

        /// <summary>
        /// Private so that the instance cached by Data is the only one; the criteria table is
        /// filled before Data returns it.
        /// </summary>
        private ReadonlyData()
        {
            InitSearchCriteria();
        }

        private void InitSearchCriteria()
        {
            // Every method list ends with Contains. Single-name keys such as FilmName have only
            // Contains; Countries, Genres and Studios put one Any before it; each two-name Cast
            // key (Cast plus Actors, Camera, Directors, Editing, Guests, Producers, Sound or
            // Writers) has Any, Any, Contains. So a method list can be one entry longer than its
            // key list, for example two names against three methods.
            SearchListComparsionCriteria = new Dictionary<List<string>, List<ComparsionMethod>>
            {
                {
                    new List<string> {"AlternativeName"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                }, 
                {
                    new List<string> {"Cast", "Actors"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Any,
                        ComparsionMethod.Any,
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"Cast", "Camera"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Any,
                        ComparsionMethod.Any,
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"Cast", "Directors"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Any,
                        ComparsionMethod.Any,
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"Cast", "Editing"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Any,
                        ComparsionMethod.Any,
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"Cast", "Guests"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Any,
                        ComparsionMethod.Any,
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"Cast", "Producers"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Any,
                        ComparsionMethod.Any,
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"Cast", "Sound"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Any,
                        ComparsionMethod.Any,
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"Cast", "Writers"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Any,
                        ComparsionMethod.Any,
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"CodecUrl"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"Countries"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Any,
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"File"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"FilmName"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"FormatProfile"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"FormatUrl"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"Genres"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Any,
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"Homepage"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"Id"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"ImageLocation"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"ImdbId"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"Income"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"Plot"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"Popularity"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"ProductionCode"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"SeasonId"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"SeriesId"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"SeriesName"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"Studios"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Any,
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"Tagline"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"ThetvdbId"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"TmdbId"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"TmdbUrl"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"VideoCodec"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"VideoFormat"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"Bitrate"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"Episode"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"FrameRate"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"Height"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"OnlineRating"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"Season"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"Width"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                },
                {
                    new List<string> {"UserRating"},
                    new List<ComparsionMethod>
                    {
                        ComparsionMethod.Contains
                    }
                }
            };
        }

    }
}
