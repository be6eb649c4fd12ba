namespace MovieMan.Model.Updater.Tmdb
{
    /// <summary>
    /// Marks a worker that finds and queues artwork for an item.
    /// </summary>
    public interface IImageDownloader
    {
    }
}
