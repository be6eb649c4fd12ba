namespace MovieMan.Model.Updater
{
    /// <summary>
    /// Where an item's movie search on TMDb stands: suggestions are made, a name is searched, a
    /// result is chosen (by the worker or the user), and its details are downloaded.
    /// </summary>
    public enum MovieWebsearchState
    {
        Initializing,
        NameSearch,
        ResultSelection,
        Finished
    }
}
