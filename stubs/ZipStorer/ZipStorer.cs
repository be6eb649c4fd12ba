// Replacement for ZipStorer, the single-file zip reader MovieMan kept in its own namespace
// MovieMan.Model.Extern (its source is not served here). Written from its one caller,
// SeriesWebsearcherWorker, with only the members it uses; the work is done by
// System.IO.Compression.ZipArchive. Compiled into MovieMan (see MovieMan.csproj).
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace MovieMan.Model.Extern
{
    /// <summary>
    /// Reads the entries of a zip archive held in a stream and extracts them to files.
    /// </summary>
    public class ZipStorer
    {
        private readonly ZipArchive archive;

        private ZipStorer(ZipArchive archive)
        {
            this.archive = archive;
        }

        /// <summary>
        /// Opens the archive in a seekable stream. The stream stays open after <see cref="Close"/>;
        /// it belongs to the caller.
        /// </summary>
        /// <param name="stream">The stream holding the archive.</param>
        /// <param name="access">Read to only read the archive; otherwise it is opened for change.</param>
        public static ZipStorer Open(Stream stream, FileAccess access)
        {
            ZipArchiveMode mode = access == FileAccess.Read ? ZipArchiveMode.Read : ZipArchiveMode.Update;
            return new ZipStorer(new ZipArchive(stream, mode, true));
        }

        /// <summary>
        /// Lists the entries of the archive's central directory, in archive order.
        /// </summary>
        public List<ZipFileEntry> ReadCentralDir()
        {
            List<ZipFileEntry> entries = new List<ZipFileEntry>();
            foreach (ZipArchiveEntry entry in archive.Entries)
            {
                entries.Add(new ZipFileEntry { FilenameInZip = entry.FullName });
            }

            return entries;
        }

        /// <summary>
        /// Writes the uncompressed content of an entry to a file, creating its folder if needed and
        /// replacing an existing file.
        /// </summary>
        /// <returns><c>false</c> if the archive has no such entry, otherwise <c>true</c>.</returns>
        public bool ExtractFile(ZipFileEntry entry, string filename)
        {
            ZipArchiveEntry archiveEntry = archive.GetEntry(entry.FilenameInZip);
            if (archiveEntry == null)
            {
                return false;
            }

            string folder = Path.GetDirectoryName(filename);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }

            using (Stream source = archiveEntry.Open())
            using (Stream target = File.Create(filename))
            {
                source.CopyTo(target);
            }

            return true;
        }

        /// <summary>
        /// Releases the archive. Changes made when not opened for Read only are written out here.
        /// </summary>
        public void Close()
        {
            archive.Dispose();
        }

        /// <summary>
        /// One entry of the central directory.
        /// </summary>
        public struct ZipFileEntry
        {
            /// <summary>The entry's path inside the archive, with '/' separators.</summary>
            public string FilenameInZip;
        }
    }
}
