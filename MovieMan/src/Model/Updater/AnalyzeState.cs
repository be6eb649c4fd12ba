namespace MovieMan.Model.Updater
{
    /// <summary>
    /// Where an item's analysis of its file's technical data stands.
    /// </summary>
    public enum AnalyzeState
    {
        Initializing,
        Analyzing,
        Finished,
        /// <summary>
        /// The file could not be analysed; the item's Error says why.
        /// </summary>
        Failed
    }
}
