namespace MovieMan.Model.Updater
{
    /// <summary>
    /// Where an item's series search on TheTVDB stands, in the order SeriesWebsearcherWorker goes
    /// through it.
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
