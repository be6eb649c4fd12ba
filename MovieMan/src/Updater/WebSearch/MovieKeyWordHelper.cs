using System.Collections.Generic;
using MovieMan.Model;

namespace MovieMan.Updater.WebSearch
{
    /// <summary>
    /// Get keywords from an movie file
    /// </summary>
    public class MovieKeyWordHelper : IKeyWordHelper
    {
        #region members

        private readonly MediaFile file;

        #endregion

        #region public methods

        /// <summary>
        /// Initialize the helper
        /// </summary>
        /// <param name="mediaFile">the file to process</param>
        public MovieKeyWordHelper(MediaFile mediaFile)
        {
            file = mediaFile;
        }

        /// <summary>
        /// Get the keyword classified
        /// </summary>
        /// <returns>A list of the keywords by prority</returns>
        public List<string> GetKeyWordsClassified()
        {
            // The order sets the priority: first the file name, then the name of the folder
            // holding the file.
            List<string> keyWordList = new List<string>();

            string fileName = file.FileName;

            keyWordList.Add(fileName);

            string folderName = file.FileFolderName;

            keyWordList.Add(folderName);

            // The list always has two entries. Neither is checked for null or empty, and
            // duplicates are kept.
            return keyWordList;
        }

        #endregion
    }
}
