namespace MovieMan.Model.Updater
{
    /// <summary>
    /// Whether a queued image is a cover (poster) or a fanart (backdrop).
    /// </summary>
    public enum JobKind
    {
        Cover,
        Fanart
    }
}
