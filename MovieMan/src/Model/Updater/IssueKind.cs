namespace MovieMan.Model.Updater
{
    /// <summary>
    /// What an item with HasIssue waits for from the user.
    /// </summary>
    public enum IssueKind
    {
        None,
        EnterMovieName,
        ChooseMovie,
        EnterSeriesName,
        ChooseSeries,
        SelectEpisode,
        ChooseArtwork
    }
}
