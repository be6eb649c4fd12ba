using FenraNix.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections;
using System.Xml.Serialization;
using MovieMan.Model;
using MovieMan.Model.Output;
using MovieMan.Model.Updater;
using MovieMan.Model.Updater.Thetvdb;
using MovieMan.Settings;
using FenraNix.Collections;
using MovieMan.View;
using System.Windows;

namespace MovieMan.ViewModel.Output
{
  /// <summary>
  /// <see cref="ViewModelBase"/> for a <see cref="OutputScript"/>.
  /// </summary>
  public class OutputScriptViewModel : ViewModelBase, IWrapper<OutputScript>
  {
    #region constructors
    /// <summary>
    /// Initialize a new instance of the <see cref="OutputScriptViewModel"/> class.
    /// </summary>
    public OutputScriptViewModel()
      : this((new OutputScript()))
    { }

    /// <summary>
    /// Initialize a new instance of the <see cref="OutputScriptViewModel"/> class.
    /// </summary>
    /// <param name="inner">Inner Wrapped <see cref="OutputScript"/>.</param>
    public OutputScriptViewModel(OutputScript inner)
    {
      // Every model PropertyChanged is routed through InnerChanged, so changes made by the
      // asynchronous execution reach the view under the same property name.
      this.Inner = inner;
      this.Inner.PropertyChanged += (sender, args) => this.InnerChanged(args.PropertyName);
      // A new Guid per view model identifies this script's background message, so only that
      // message is removed from the queue when execution finishes.
      this.scriptGuid = Guid.NewGuid();
      // The execution window starts closed; isOpen tracks whether it is in the foreground or
      // represented by a queue message.
      this.isOpen = false;

      // The commands are created here rather than in the field initializers; InitShell also builds
      // them for instances made through the parameterless constructor.
      this.InitShell();
    }
    #endregion
    #region VM properties
    /// <summary>
    /// Gets or sets the <see cref="OutputActionBase"/> execution count.
    /// </summary>
    public int ExecutionCount
    {
      // The count lives on the wrapped model, so the model and the view model never hold separate
      // values.
      get { return this.Inner.ExecutionCount; }
      set
      {
        this.Inner.ExecutionCount = value;
        this.OnPropertyChanged("ExecutionCount");
      }
    }

    /// <summary>
    /// Gets or sets the execution progress.
    /// </summary>
    public double ExecutionProgress
    {
      // The script reports 0 to 100; InnerChanged treats 100 as completion.
      get { return this.Inner.ExecutionProgress; }
      set
      {
        this.Inner.ExecutionProgress = value;
        this.OnPropertyChanged("ExecutionProgress");
      }
    }

    /// <summary>
    /// Gets the execution error queue.
    /// </summary>
    public ObservableCollection<string> Errors { get { return this.Inner.Errors; } }

    /// <summary>
    /// Gets or sets a value indicating if the execution window should automatically close after the execution.
    /// </summary>
    public bool ExecutionAutoClose { get; set; }

    /// <summary>
    /// Gets the <see cref="OutputActionBase"/> execution command.
    /// </summary>
    public InjectionCommand ExecuteCommand { get; private set; }

    /// <summary>
    /// Gets the <see cref="OutputActionBase"/> send to background command.
    /// </summary>
    public InjectionCommand ToBackgroundCommand { get; private set; }

    /// <summary>
    /// Gets the <see cref="OutputActionBase"/> set to foreground command.
    /// </summary>
    public InjectionCommand ToForegroundCommand { get; private set; }

    /// <summary>
    /// Gets the covers <see cref="OutputContainer"/> view model.
    /// </summary>
    public OutputContainerViewModel CoverContainer { get { return new OutputContainerViewModel(this.Inner.CoverContainer); } }

    /// <summary>
    /// Gets the fanarts <see cref="OutputContainer"/> view model.
    /// </summary>
    public OutputContainerViewModel FanartContainer { get { return new OutputContainerViewModel(this.Inner.FanartContainer); } }

    /// <summary>
    /// Gets the <see cref="MediaFile"/>s <see cref="OutputContainer"/> view model.
    /// </summary>
    public OutputContainerViewModel MediaFileContainer { get { return new OutputContainerViewModel(this.Inner.MediaFileContainer); } }

    /// <summary>
    /// Gets the writing <see cref="OutputContainer"/> view model.
    /// </summary>
    public OutputContainerViewModel WriteTextFileContainer { get { return new OutputContainerViewModel(this.Inner.WriteTextFileContainer); } }

    /// <summary>
    /// Gets or sets the cover selection behavior.
    /// </summary>
    public ArtworkSelectionOptions CoverSelection
    {
      get { return this.Inner.CoverSelection; }
      set
      {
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
    /// Gets or sets the script name.
    /// </summary>
    public string Name
    {
      get { return this.Inner.Name; }
      set
      {
        this.Inner.Name = value;
        this.OnPropertyChanged("Name");
      }
    }
    #endregion
    #region private fields
    private readonly Guid scriptGuid;

    private bool isOpen;

    private Window window;
    #endregion
    #region private properties
    /// <summary>
    /// Gets or sets the inner <see cref="OutputScript"/>.
    /// </summary>
    protected OutputScript Inner { get; set; }
    #endregion
    #region IWrapper implementation
    /// <summary>
    /// Inits the shell of the <see cref="OutputScriptViewModel"/>.
    /// </summary>
    public override void InitShell()
    {
      // The parameter is the file list's SelectedItems, a plain IList of MediaFileListViewModel.
      this.ExecuteCommand = new InjectionCommand((x) => this.Execute(((IEnumerable)x).Cast<MediaFileListViewModel>()));
      this.ToBackgroundCommand = new InjectionCommand((x) => this.ToBackground());
      this.ToForegroundCommand = new InjectionCommand((x) => this.ToForeground());
    }

    /// <summary>
    /// Determines if the model instance is wrapped by this
    ///   object.
    /// </summary>
    /// <param name="item">the model object</param>
    /// <returns>true if the model instance is wrapped by this
    ///   instance; otherwise false.</returns>
    public bool IsWrapping(OutputScript item)
    {
      return this.Inner == item;
    }
    #endregion
    #region private methods
    /// <summary>
    /// Nothing runs unless the user picks a folder; cancelling the folder prompt leaves the output
    /// directory and the script untouched.
    /// </summary>
    private void Execute(IEnumerable<MediaFileListViewModel> files)
    {
      string folder;
      if (UserPromtHelper.Current.PromptOpenFolder(out folder, true, "Select a root output directory."))
      {
        // OutputActionBase.OutputDirectory is static, so this setting is shared by every output
        // action and is not per script.
        OutputActionBase.OutputDirectory = folder;
        // BeginExecute returns at once; progress comes back through the model's PropertyChanged
        // events. The worker gets a list taken here, on the UI thread, not the live selection.
        this.Inner.BeginExecute((from x in files select x.Inner).ToList()); // executes async
        // The execution window opens after the work has started, so it shows the running script.
        this.ToForeground();
      }
    }

    /// <summary>
    /// Relays a model property change, closing or dismissing the execution UI once progress hits
    /// 100 with auto-close on.
    /// </summary>
    private void InnerChanged(string propertyName)
    {
      // The script reports from its worker thread, while windows and the message queue belong to
      // the UI thread, so the change is handled there (synchronously, so progress is still current).
      if (!Controller.Current.UiDispatcher.CheckAccess()) { Controller.Current.UiDispatcher.Invoke(() => this.InnerChanged(propertyName)); return; }
      // Completion is checked only on progress changes; the script's last step sets exactly 100.
      if (propertyName == "ExecutionProgress" && this.ExecutionProgress == 100 && this.ExecutionAutoClose)
      {
        // When the window is open it is closed; otherwise the script runs in the background and
        // its "click to bring to front" message is removed instead.
        if (this.isOpen)
        {
          this.window.Close();
        }
        else
        {
          Controller.Current.MessageQueue.RemoveByGuid(this.scriptGuid);
        }
      }

      // The change is forwarded in every case, including after an auto-close.
      this.OnPropertyChanged(propertyName);
    }

    /// <summary>
    /// Swaps the open execution window for a clickable queue message; does nothing when the window
    /// is already closed.
    /// </summary>
    private void ToBackground()
    {
      if (this.isOpen)
      {
        this.window.Close();
        // The message carries scriptGuid as its Id so InnerChanged can remove it by that Guid on
        // completion, and clicking it reopens the window.
        Controller.Current.MessageQueue.AddMessage(new Message("Executing script. Click to bring it to the front.", () => this.ToForeground()) { Id = this.scriptGuid }, false);

        // Cleared last, so a second call cannot add a duplicate message.
        this.isOpen = false;
      }
    }

    /// <summary>
    /// Opens the execution window with this view model as its context; repeated calls while open do
    /// nothing.
    /// </summary>
    private void ToForeground()
    {
      if (!this.isOpen)
      {
        this.window = Controller.Current.InitRegisteredWindowKind(WindowKind.OutputExecutionWindow, this);
        // However this window closes (finished, to background, by the user), the next run opens one.
        this.window.Closed += (sender, args) => this.isOpen = false;
        this.window.Show();

        // Set only after the window has been requested, so ToBackground and InnerChanged then
        // close the window instead of touching the queue.
        this.isOpen = true;
      }
    }
    #endregion
  }
}
