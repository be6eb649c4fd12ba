namespace MovieMan.Model.Updater
{
    /// <summary>
    /// Where an item's artwork step stands, in the order TmdbImageDownloader goes through it.
    /// </summary>
    public enum ImageDownloadState
    {
        Initializing,
        ParsingUrls,
        ThumbCaching,
        ImageSelection,
        ImageDownload,
        Finished
    }
}
