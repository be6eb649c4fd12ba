namespace MovieMan.Model.Updater
{
    /// <summary>
    /// The step an update worker does.
    /// </summary>
    public enum UpdateAction
    {
        Analyze,
        MovieWebsearch,
        SeriesWebsearch,
        ImageDownload
    }
}
