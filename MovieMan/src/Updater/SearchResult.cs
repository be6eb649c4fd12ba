using MovieMan.Model;
using MovieMan.Updater.WebSearch;
using System.Collections.Generic;
using System;

namespace MovieMan.Updater
{
    /// <summary>
    /// Container to store all data of one movie file during the suggestion process.
    /// </summary>
    public class SearchResult
    {
        /// <summary>
        /// All strings start empty and both lists start empty, so GetMostImportantKeyWord returns
        /// an empty string until a keyword is entered or added.
        /// </summary>
        public SearchResult(string file)
        {
            KeyWordIndex = 0;
            Keywords = new List<string>();       //create list thats available
            EnteredKeyword = string.Empty;
            SearchTmdId = string.Empty;
            Status = string.Empty;
            Suggestions = new List<MovieSuggestion>(); //Liste anlegen
            KeyWordIndex = 0;
            MediaFile = new MediaFile(file);
        }

        /// <summary>
        /// The file we analyzed and want to get a suggestion for.
        /// </summary>
        public MediaFile MediaFile { get; private set; }

        /// <summary>
        /// All assumptions we made out of the filename.
        /// </summary>
        public List<string> Keywords { get; set; }

        /// <summary>
        /// The search term the user entered and which should be used for query.
        /// </summary>
        public string EnteredKeyword { get; set; }

        /// <summary>
        /// The Tmd id to search for.
        /// </summary>
        public string SearchTmdId { get; set; }

        /// <summary>
        /// Status text for UI display.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Die Liste mit Vorslägen zum gewählten Keyword.  
        /// </summary>
        public List<MovieSuggestion> Suggestions { get; set; }       // Liste

        /// <summary>
        /// Index of the next automatically generated keyword to use for a query.
        /// </summary>
        protected int KeyWordIndex { get; set; }


        /// <summary>
        /// Returns the current keyword we are interested in.
        /// The user-entered takes precedence to automatically generated keywords.
        /// </summary>
        public string GetMostImportantKeyWord()
        {
            // An entered keyword is returned on every call without moving the index, so the
            // generated keywords stay untried until it is cleared.
            if (!String.IsNullOrEmpty(EnteredKeyword))
            {
                return EnteredKeyword;
            }
            else if (KeyWordIndex < Keywords.Count)
            {
                string keyword = Keywords[KeyWordIndex];
                // Each call consumes one generated keyword, so the next call yields the next
                // guess. Nothing in this class resets the index.
                KeyWordIndex++;
                return keyword;
            }
            else
                return string.Empty;
        }
    }
}
