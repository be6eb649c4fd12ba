namespace MovieMan.Model.Updater
{
    /// <summary>
    /// The steps of the series web search, in the order an item goes through them.
    /// </summary>
    public enum SeriesWebsearchState
    {
        Initializing,
        NameSearch,
        ParseSelection,
        InformationDownload,
        Finished
    }
}
