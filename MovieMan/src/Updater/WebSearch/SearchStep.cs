namespace MovieMan.Updater.WebSearch
{
    /// <summary>
    /// Steps of a web search, in the order WebSearchBase.SetNextStep walks them. Error ends a
    /// failed analysis. EnumToIntConverter exposes the ordinal.
    /// </summary>
    public enum SearchStep
    {
        Initialized,
        Analyze,
        GenerateKeyWord,
        EnterKeyWord,
        FirstSearch,
        ResultChoose,
        InformationDownload,
        Completed,
        Error
    }
}
