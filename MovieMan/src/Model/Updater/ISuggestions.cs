namespace MovieMan.Model.Updater
{
    /// <summary>
    /// Marks what a worker suggests for an item, such as NameSuggestions.
    /// </summary>
    public interface ISuggestions
    {
    }
}
