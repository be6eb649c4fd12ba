using System.Collections.Generic;

namespace MovieMan.Updater.WebSearch
{
    /// <summary>
    /// Gets the search keywords for a media file
    /// </summary>
    public interface IKeyWordHelper
    {
        /// <summary>
        /// Get the keywords classified
        /// </summary>
        /// <returns>A list of the keywords by priority, the most promising first</returns>
        List<string> GetKeyWordsClassified();
    }
}
