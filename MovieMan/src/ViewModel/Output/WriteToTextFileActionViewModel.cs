using FenraNix.Collections;
using MovieMan.Model;
using MovieMan.Model.Output;
using MovieMan.ViewModel.Output;

namespace MovieMan.ViewModel.Output
{
  /// <summary>
  /// ViewModel for a output action, which writes text to a file.
  /// </summary>
  public class WriteToTextFileActionViewModel : OutputActionBaseViewModel, IWrapper<WriteToTextFileAction>
  {
    #region constructors
    /// <summary>
    /// Initialize a new instance of the <see cref="WriteToTextFileActionViewModel"/> class.
    /// </summary>
    public WriteToTextFileActionViewModel()
    {
      // A new default action is wrapped, so Inner is never null after construction.
      this.Inner = new WriteToTextFileAction();

      this.InitShell();
    }

    /// <summary>
    /// Initialize a new instance of the <see cref="WriteToTextFileActionViewModel"/> class.
    /// </summary>
    /// <param name="inner">the wrapped instance.</param>
    public WriteToTextFileActionViewModel(WriteToTextFileAction inner)
    {
      // The given action is wrapped as it stands; no null check is made, so a null argument fails
      // on the first property access.
      this.Inner = inner;

      this.InitShell();
    }
    #endregion
    #region public properties

    /// <summary>
    /// Gets or sets the cover selection behavior.
    /// </summary>
    public ArtworkSelectionOptions CoverSelection
    {
      get { return this.Inner.CoverSelection; }
      set
      {
        // Each setter writes to the wrapped action first and then raises the notification, so
        // bound views always read the stored value.
        this.Inner.CoverSelection = value;
        this.OnPropertyChanged("CoverSelection");
      }
    }

    /// <summary>
    /// Gets or sets the fanart selection behavior.
    /// </summary>
    public ArtworkSelectionOptions FanartSelection
    {
      get { return this.Inner.FanartSelection; }
      set
      {
        this.Inner.FanartSelection = value;
        this.OnPropertyChanged("FanartSelection");
      }
    }

    /// <summary>
    /// Gets or sets the file name.
    /// </summary>
    public string FileName
    {
      get { return this.Inner.FileName; }
      set
      {
        this.Inner.FileName = value;
        this.OnPropertyChanged("FileName");
      }
    }

    /// <summary>
    /// Gets or sets the policy to apply, if the file already exists.
    /// </summary>
    public FileWriteManner Policy
    {
      // The policy applies only when the target file already exists.
      get { return this.Inner.Policy; }
      set
      {
        this.Inner.Policy = value;
        this.OnPropertyChanged("Policy");
      }
    }

    /// <summary>
    /// Gets or sets the file content.
    /// </summary>
    public string Content
    {
      get { return this.Inner.Content; }
      set
      {
        this.Inner.Content = value;
        this.OnPropertyChanged("Content");
      }
    }
    #endregion
    #region private properties
    /// <summary>
    /// Gets or sets the inner <see cref="WriteToTextFileAction"/> instance.
    /// </summary>
    protected WriteToTextFileAction Inner { get; set; }
    #endregion
    #region IWrapper implementation
    /// <summary>
    /// Inits the shell of the <see cref="WriteToTextFileActionViewModel"/>.
    /// </summary>
    public override void InitShell()
    { }

    /// <summary>
    /// Determines if the model instance is wrapped by this
    ///   object.
    /// </summary>
    /// <param name="item">the model object</param>
    /// <returns>true if the model instance is wrapped by this
    ///   instance; otherwise false.</returns>
    public bool IsWrapping(WriteToTextFileAction item)
    {
      // Reference comparison: an equal but distinct WriteToTextFileAction does not count as
      // wrapped.
      return this.Inner == item;
    }
    #endregion
  }
}
