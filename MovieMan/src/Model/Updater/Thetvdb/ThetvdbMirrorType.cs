using System;

namespace MovieMan.Model.Updater.Thetvdb
{
    /// <summary>
    /// What a mirror serves, as TheTVDB's "typemask" bits in mirrors.xml. A mirror may serve
    /// several kinds, so the values combine.
    /// </summary>
    [Flags]
    public enum ThetvdbMirrorType
    {
        /// <summary>XML files (search and records).</summary>
        Xml = 1,
        /// <summary>Banner, fanart and poster images.</summary>
        Banner = 2,
        /// <summary>Zipped full series records.</summary>
        Zip = 4
    }
}
