namespace MovieMan.Model.Updater.Thetvdb
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Xml;

    using log4net;

    /// <summary>
    /// Provides the current mirror list from the thetvdb api server. The list is represented by an <see cref="List{T}"/> of
    /// <see cref="ThetvdbMirror"/>
    /// </summary>
    /// <remarks>
    /// The Singleton class retrieves the mirror list from the API service <see href="http://thetvdb.com/api/<apikey>/mirrors.xml"/>.
    /// </remarks>
    public class ThetvdbMirrorProvider
    {
        #region Fields

        /// <summary>The logger.</summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>The singleton instance.</summary>
        private static ThetvdbMirrorProvider instance;

        /// <summary>The mirror list.</summary>
        private readonly List<ThetvdbMirror> mirrorList;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Prevents a default instance of the <see cref="ThetvdbMirrorProvider"/> class from being created.
        /// The constructor. Initializes all member variables.
        /// </summary>
        private ThetvdbMirrorProvider()
        {
            this.mirrorList = new List<ThetvdbMirror>();
            this.Initialized = false;
            this.Initialized = this.Initialize();
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///  Gets the singleton instance of this class.
        /// </summary>
        public static ThetvdbMirrorProvider Current
        {
            get
            {
                return instance ?? (instance = new ThetvdbMirrorProvider());
            }
        }

        /// <summary>
        /// Gets a value indicating whether the instance has been initialized.
        /// </summary>
        public bool Initialized { get; private set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Loads the xml file from the server.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if the list was successfully loaded, otherwise <c>false</c>.
        /// </returns>
        public bool Initialize()
        {
            bool result;
            try
            {
                string url = ThetvdbConstants.MirrorsUrl.Replace("<apikey>", ThetvdbConstants.ApiKey);
                var client = new WebClient();
                using (Stream response = client.OpenRead(url))
                {
                    var doc = new XmlDocument();
                    var tempList = new List<ThetvdbMirror>();

                    doc.Load(response);
                    foreach (XmlElement mirrorEl in doc.DocumentElement.ChildNodes)
                    {
                        var mirror = new ThetvdbMirror();

                        foreach (XmlElement mirrorProperty in mirrorEl.ChildNodes)
                        {
                            switch (mirrorProperty.Name.ToLower())
                            {
                                case "mirrorpath":
                                    mirror.Path = mirrorProperty.InnerText;
                                    break;

                                case "typemask":
                                    mirror.MirrorType = (ThetvdbMirrorType)Convert.ToInt32(mirrorProperty.InnerText);
                                    break;
                            }
                        }

                        tempList.Add(mirror);
                    }

                    this.mirrorList.Clear();
                    this.mirrorList.AddRange(tempList);
                }

                result = true;
            }
            #if DEBUG
            catch (Exception ex)
            {
                result = false;
                Logger.Error("Error obtaining mirror list.", ex);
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
        /// Returns the desired mirror of the mirror list from the server or the first found element.
        /// </summary>
        /// <param name="type">The desired type of the mirror.</param>
        /// <returns>A <see cref="ThetvdbMirror"/> object.</returns>
        public ThetvdbMirror GetMirror(ThetvdbMirrorType type)
        {
            if (!this.Initialized)
            {
                this.Initialized = this.Initialize();
            }

            return this.mirrorList.FirstOrDefault(x => (x.MirrorType & type) == type);
        }

        #endregion
    }
}
