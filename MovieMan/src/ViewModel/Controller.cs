/*
 * Acts as the application's single coordinator: it maps window kinds to window types and view
 * types to view-model types, creates windows on request and walks each new window's element tree
 * to give every IView its view model. While wiring, it keeps references to the main, index,
 * playlist-items and message-queue view models so other code can reach them through
 * Controller.Current. DoStartup drives the whole lifetime: build and wire the main window, restore
 * its saved layout, show it modally, then store the layout and save the index and settings once it
 * closes.
 */
using FenraNix.Mvvm;
using FenraNix.Interop;
using log4net;
using MovieMan.Model;
using MovieMan.Model.Updater;
using MovieMan.Settings;
using MovieMan.View;
using MovieMan.ViewModel.Updater;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace MovieMan.ViewModel
{
  public class Controller : INotifyPropertyChanged
  {
    /// <summary>
    /// Created by Current on first access; the same instance is returned afterwards.
    /// </summary>
    private static Controller instance = null;

    private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// View type to view-model type, filled once in the constructor and read whenever a window's
    /// tree is wired.
    /// </summary>
    private ViewToViewModelMatchingDictionary viewToViewModelMatchingDictionary;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Window kind to concrete Window type, used by GetInitializedWindow to create windows by kind.
    /// </summary>
    private readonly Dictionary<WindowKind, Type> registeredWindows = new Dictionary<WindowKind, Type>();

    /// <summary>
    /// Both lookup tables are filled here, before any window can be created, because every window
    /// creation depends on them.
    /// </summary>
    private Controller()
    {
      this.InitializeMatchingDictionary();
      this.RegisterWindows();
      this.CloseTopLevelWindowCommand = new InjectionCommand(x => this.RequestCloseTopLevelWindow());
    }

    public InjectionCommand CloseTopLevelWindowCommand
    {
      get;
      private set;
    }

    /// <summary>
    /// MainViewModel, IndexViewModel, ItemsViewModel and MessageQueue are first assigned by
    /// OnIViewFoundInView when a matching view is wired, so they stay null until the main window
    /// exists.
    /// </summary>
    public MainWindowViewModel MainViewModel
    {
      get;
      private set;
    }

    public MediaFileIndexViewModel IndexViewModel
    {
      get;
      private set;
    }

    public MediaFilePlaylistItemsViewModel ItemsViewModel
    {
      get;
      private set;
    }

    public MovieMan.Model.Updater.PolishedUpdateManager RegisteredUpdateManager
    {
      get;
      set;
    }

    public MovieMan.Model.Updater.MultiEpisodesSeriesWebsearcher RegisteredMultiSeriesSearcher
    {
      get;
      set;
    }

    public MessageQueueViewModel MessageQueue
    {
      get;
      private set;
    }

    public Dispatcher UiDispatcher
    {
      get;
      private set;
    }

    public static Controller Current
    {
      get
      {
        if (instance == null)
          instance = new Controller();

        return instance;
      }
    }

    public IItemNavigator Navigator
    {
      get;
      set;
    }

    /// <summary>
    /// Run this on the UI thread in this order: DoPrelaunchTasks uses view models that the main
    /// window's wiring assigns, and ShowDialog blocks until the main window closes, after which its
    /// layout is captured and the index and settings are saved.
    /// </summary>
    public void DoStartup()
    {
      // Known before the views bind: their command listeners marshal through it.
      this.UiDispatcher = Application.Current.Dispatcher;
      Window mainWindow = this.GetInitializedWindow(WindowKind.MainWindow);
      DoPrelaunchTasks(mainWindow);
      mainWindow.ShowDialog();
      DoPostLaunchTasks(mainWindow);
      this.PerformSerialization();
    }

    public void InitWindowDataContext(Window window, params ViewModelBase[] viewModels)
    {
      this.RecursiveIViewSearch(window, viewModels);
    }

    /// <summary>
    /// Closes the last window in Application.Windows and, when another window is still open,
    /// focuses the one before it; the parent is read first because closing shrinks the collection.
    /// </summary>
    public void RequestCloseTopLevelWindow()
    {
      if(Application.Current.Windows.Count >= 2)
      {
        Window parentWindow = Application.Current.Windows[Application.Current.Windows.Count - 2];

        Application.Current.Windows[Application.Current.Windows.Count - 1].Close();

        parentWindow.Focus();
      }
      else
      {
        Application.Current.Windows[Application.Current.Windows.Count - 1].Close();
      }
    }

    /// <summary>
    /// As a dialog it blocks and returns the DialogResult, with null read as false; otherwise it
    /// shows the window and returns true at once.
    /// </summary>
    public bool InitAndOpenRegisteredWindowKind(WindowKind windowKind, bool isDialog, params ViewModelBase[] viewModels)
    {
      Window windowToInitialize = this.GetInitializedWindow(windowKind, viewModels);

      if(isDialog)
      {
        bool? result = windowToInitialize.ShowDialog();

        return (result ?? false);
      }
      else
      {
        windowToInitialize.Show();
        return true;
      }
    }

    /// <summary>
    /// Creates and wires the window without showing it, so the caller decides how to display it.
    /// </summary>
    public Window InitRegisteredWindowKind(WindowKind windowKind, params ViewModelBase[] viewModels)
    {
      return GetInitializedWindow(windowKind, viewModels);
    }

    /// <summary>
    /// Depth-first search for a DataContext whose type is exactly viewModelType (a derived type
    /// does not match), going only through Panel children and ContentControl content; returns the
    /// first hit or null.
    /// </summary>
    public ViewModelBase SearchViewModel(FrameworkElement baseElement, Type viewModelType)
    {
      if (baseElement == null)
        return null;

      if (baseElement.DataContext != null && baseElement.DataContext.GetType() == viewModelType)
        return baseElement.DataContext as ViewModelBase;

      Panel baseAsPanel = baseElement as Panel;
      if (baseAsPanel != null)
      {
        ViewModelBase subSearchResult;
        foreach (FrameworkElement child in baseAsPanel.Children)
        {
          subSearchResult = this.SearchViewModel(child, viewModelType);
          if (subSearchResult != null)
            return subSearchResult;
        }
      }
      if(baseElement is ContentControl)
      {
        ViewModelBase subSearchResult = this.SearchViewModel((baseElement as ContentControl).Content as FrameworkElement, viewModelType);
        if (subSearchResult != null)
          return subSearchResult;
      }

      return null;
    }

    public void NavigateToItem(MediaFileViewModel mediaFileViewModel)
    {
      // If no list entry has the same Id, null is handed to the navigator.
      MediaFileListViewModel mediaFileListViewModel = this.IndexViewModel.AllFiles.FirstOrDefault(x => x.Id == mediaFileViewModel.Id);

      this.Navigator.NavigateToItem(mediaFileListViewModel);
    }

    /// <summary>
    /// The new index view model is fully initialized before it replaces the old one, so the
    /// bindings notified below never see a half-built object.
    /// </summary>
    public void ReloadIndexViewModel()
    {
      MediaFileIndexViewModel newIndexViewModel = new MediaFileIndexViewModel();
      newIndexViewModel.InitShell();
      // The previous index's series view models go, so each one wraps the new index's series.
      SeriesViewModelCache.Current.Clear();

      this.IndexViewModel = newIndexViewModel;
      this.OnPropertyChanged("IndexViewModel");
    }

    protected virtual void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// An unregistered kind throws KeyNotFoundException from the lookup. Any exception from
    /// creating the window or wiring its view models is rethrown as InvalidOperationException with
    /// the original as the inner exception.
    /// </summary>
    private Window GetInitializedWindow(WindowKind windowKind, params ViewModelBase[] viewModels)
    {
      Type targetType = this.registeredWindows[windowKind];
      if(!typeof(Window).IsAssignableFrom(targetType))
      {
        throw new InvalidOperationException("A window was registered but it's not a window...");
      }

      try
      {
        Window targetWindow = (Window)Activator.CreateInstance(targetType);
        this.InitWindowDataContext(targetWindow, viewModels);
        return targetWindow;
      }
      catch (Exception ex)
      {
        throw new InvalidOperationException("No parameterless constructor for window type", ex);
      }
    }

    private void DoPrelaunchTasks(Window mainWindow)
    {
      // The application ends when its main window closes, even if other windows are still open.
      Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;

      mainWindow.Width = ProgramSettings.Current.MainWindowSize.Width;
      mainWindow.Height = ProgramSettings.Current.MainWindowSize.Height;
      mainWindow.Top = ProgramSettings.Current.MainWindowLocation.Y;
      mainWindow.Left = ProgramSettings.Current.MainWindowLocation.X;
      mainWindow.WindowState = ProgramSettings.Current.MainWindowState;

      // Restores the view of the first hardcoded playlist; DoPostLaunchTasks writes the same slot
      // back.
      this.IndexViewModel.HardcodedPlaylists[0].View = ProgramSettings.Current.LastAllMediaView;

      // A failed interop registration is not fatal: it is reported through the message queue,
      // which the main window's wiring has already assigned.
      try
      {
        InteropRegistration.Current.Register("MovieMan", Assembly.GetExecutingAssembly().Location);
      }
      catch (Exception)
      {
        this.MessageQueue.AddMessage(new Message("Could not register for interop. Start as admin to enable full integration."), false);
      }
      this.IndexViewModel.RaiseSelectedItemChanged(this.IndexViewModel.HardcodedPlaylists.First());
    }

    private void DoPostLaunchTasks(Window mainWindow)
    {
      // Runs after ShowDialog has returned; the closed window still holds its last size, position
      // and state, which are stored for the next DoPrelaunchTasks.
      ProgramSettings.Current.MainWindowSize = new Size(mainWindow.Width, mainWindow.Height);
      ProgramSettings.Current.MainWindowLocation = new Point(mainWindow.Left, mainWindow.Top);
      ProgramSettings.Current.LastAllMediaView = this.IndexViewModel.HardcodedPlaylists[0].View;
      ProgramSettings.Current.MainWindowState = mainWindow.WindowState;
    }

    private void PerformSerialization()
    {
      // In read-only mode the index is restored and wrapped in a fresh view model, so the save
      // step below runs against MediaFileIndex.CurrentlyUsed after RestoreCurrentIndex.
      if(ProgramSettings.Current.IndexInReadonlyMode)
      {
        MediaFileIndex.RestoreCurrentIndex();
        this.IndexViewModel = new MediaFileIndexViewModel(MediaFileIndex.CurrentlyUsed);
      }

      if(!ProgramSettings.Current.DoNotSaveIndex)
      {
        this.IndexViewModel.SerializeIndexCommand.Execute(null);
      }

      if(!ProgramSettings.Current.DoNotSaveSettings)
      {
        ProgramSettings.Current.Save();
      }
    }

    /// <summary>
    /// Every IView met gets a view model, and the walk goes on into Panel children or
    /// ContentControl content after an IView is found, so nested views are wired too. Example:
    /// MainWindow is both an IView and a ContentControl, so it is wired and then its content is
    /// searched. Other containers, such as a Border, end the descent.
    /// </summary>
    private void RecursiveIViewSearch(object baseElement, params ViewModelBase[] viewModels)
    {
      if (baseElement is IView)
        this.OnIViewFoundInView(baseElement as IView, viewModels);

      if (baseElement is Panel)
      {
        foreach (object child in (baseElement as Panel).Children)
        {
          this.RecursiveIViewSearch(child, viewModels);
        }
      }
      else if(baseElement is ContentControl)
      {
        this.RecursiveIViewSearch((baseElement as ContentControl).Content, viewModels);
      }
    }

    /// <summary>
    /// Matching compares type GUIDs, so a supplied view model is used only when its exact type is
    /// the mapped type, and the first such one wins; otherwise a new instance comes from the
    /// parameterless constructor. Example: passing a MessageQueueViewModel makes a MessageQueueView
    /// in the window use it, while a view mapped to another type gets a fresh instance.
    /// </summary>
    private void OnIViewFoundInView(IView searchResult, params ViewModelBase[] viewModels)
    {
      if (this.viewToViewModelMatchingDictionary.ContainsKey(searchResult.GetType()))
      {
        ViewModelBase viewModel;
        Type viewModelType = this.viewToViewModelMatchingDictionary[searchResult.GetType()];
        if(viewModels.Select(x => x.GetType().GUID).Contains(viewModelType.GUID))
        {
          viewModel = viewModels.First(x => x.GetType().GUID == viewModelType.GUID);
        }
        else
        {
          viewModel = Activator.CreateInstance(viewModelType) as ViewModelBase;
        }
        // InitShell runs first, so bindings find the commands it builds.
        viewModel.InitShell();
        searchResult.DataContext = viewModel;

        // Shared view models are remembered so DoPrelaunchTasks, NavigateToItem and other users of
        // Controller.Current can reach them; wiring the same view again replaces the stored
        // reference. A PolishedUpdateManagerViewModel instead receives the window hosting its
        // view.
        if(viewModel is MainWindowViewModel)
        {
          this.MainViewModel = viewModel as MainWindowViewModel;            
        }
        else if(viewModel is MediaFileIndexViewModel)
        {
          this.IndexViewModel = viewModel as MediaFileIndexViewModel;
        }
        else if(viewModel is MediaFilePlaylistItemsViewModel)
        {
          this.ItemsViewModel = viewModel as MediaFilePlaylistItemsViewModel;
          // The playlist items view also serves as the navigator that NavigateToItem uses.
          this.Navigator = searchResult as IItemNavigator;
          this.OnPropertyChanged("ItemsViewModel");
        }
        else if(viewModel is MessageQueueViewModel)
        {
          this.MessageQueue = viewModel as MessageQueueViewModel;
        }
        else if(viewModel is Updater.PolishedUpdateManagerViewModel)
        {
          (viewModel as Updater.PolishedUpdateManagerViewModel).AttatchedWindow = Window.GetWindow(searchResult as View.Updater.PolishedUpdateManagerView);
        }
      }
      else
      {
        // A view type missing from the matching dictionary is logged and then throws;
        // GetInitializedWindow wraps this in its InvalidOperationException.
        Logger.Error(string.Format("Unknown IView derivant \"{0}\" found in MainWindow. This is an build-error - better file a bug report.", searchResult.GetType()));
        throw new NotSupportedException("wua-wua!");
      }
    }

    private void InitializeMatchingDictionary()
    {
      // The collection initializer calls the nested class's checking Add, so a pair that is not
      // IView to ViewModelBase, or a view type listed twice, throws while the Controller is being
      // constructed.
      this.viewToViewModelMatchingDictionary = new ViewToViewModelMatchingDictionary
      {
        { typeof(MainWindow), typeof(MainWindowViewModel) },
        { typeof(MediaFileIndexView), typeof(MediaFileIndexViewModel) },
        { typeof(MediaFilePlaylistItemsView), typeof(MediaFilePlaylistItemsViewModel) },
        { typeof(View.Updater.UpdateManagerView), typeof(ViewModel.Updater.UpdateManagerViewModel) },
        { typeof(View.Updater.PolishedUpdateManagerView), typeof(Updater.PolishedUpdateManagerViewModel) },
        { typeof(View.Updater.MultiSeriesWorkerView), typeof(Updater.MultiSeriesWorkerViewModel) },
        { typeof(View.Settings.SettingsView), typeof(ProgramSettingsViewModel) },
        { typeof(MessageQueueView), typeof(MessageQueueViewModel) },
        { typeof(ResultView), typeof(HandleResultViewModel) },
        { typeof(View.Output.OutputManagerView), typeof(Output.OutputManagerViewModel) },
        { typeof(View.Output.OutputExecutionWindow), typeof(Output.OutputScriptViewModel) },
        { typeof(RatingAssistantWindow), typeof(RatingAssistantViewModel) },
        { typeof(ChooseMediaFilesWindow), typeof(ChooseMediaFilesViewModel) },
        { typeof(View.Updater.SeriesInfoWindow), typeof(CachedSeriesInfoViewModel) },
        { typeof(View.Updater.SplitMovieWindow), typeof(Updater.SplitMovieViewModel) },
        { typeof(AboutWindow), typeof(DummyViewModel) }
      };
    }

    private void RegisterWindows()
    {
      // Adding a kind a second time throws ArgumentException, and a kind left out here makes
      // GetInitializedWindow throw when it is requested.
      this.registeredWindows.Add(WindowKind.MainWindow, typeof(MainWindow));
      this.registeredWindows.Add(WindowKind.MultiEpisodeUpdaterWindow, typeof(View.Updater.MultiSeriesWorkerWindow));
      this.registeredWindows.Add(WindowKind.MultiFileEditingWindow, typeof(MultiMediaFileEditingWindow));
      this.registeredWindows.Add(WindowKind.SettingsWindow, typeof(View.Settings.SettingsWindow));
      this.registeredWindows.Add(WindowKind.SingleFileEditingWindow, typeof(MediaFileEditingWindow));
      this.registeredWindows.Add(WindowKind.UpdaterWindow, typeof(View.Updater.PolishedUpdateWindow));
      this.registeredWindows.Add(WindowKind.PlaylistEditingWindow, typeof(SmartPlaylistEditingWindow));
      this.registeredWindows.Add(WindowKind.SeriesEditingWindow, typeof(SeriesEditingWindow));
      this.registeredWindows.Add(WindowKind.MediaFileResultWindow, typeof(ResultWindow));
      this.registeredWindows.Add(WindowKind.OutputManagerWindow, typeof(View.Output.OutputManagerWindow));
      this.registeredWindows.Add(WindowKind.OutputHelpWindow, typeof(View.Output.OutputHelpWindow));
      this.registeredWindows.Add(WindowKind.OutputExecutionWindow, typeof(View.Output.OutputExecutionWindow));
      this.registeredWindows.Add(WindowKind.RatingAssistantWindow, typeof(RatingAssistantWindow));
      this.registeredWindows.Add(WindowKind.SelectFilesWindow, typeof(ChooseMediaFilesWindow));
      this.registeredWindows.Add(WindowKind.SeriesInfoWindow, typeof(View.Updater.SeriesInfoWindow));
      this.registeredWindows.Add(WindowKind.SplitMovieWindow, typeof(View.Updater.SplitMovieWindow));
      this.registeredWindows.Add(WindowKind.AboutBox, typeof(AboutWindow));
    }

    private class ViewToViewModelMatchingDictionary : Dictionary<Type, Type>
    {
      /// <summary>
      /// Hides Dictionary.Add so every pair added through this type is checked: the key must
      /// implement IView and the value must derive from ViewModelBase, which lets
      /// OnIViewFoundInView treat each created instance as a ViewModelBase.
      /// </summary>
      public void Add(Type view, Type viewModel)
      {
        if (typeof(IView).IsAssignableFrom(view) && typeof(ViewModelBase).IsAssignableFrom(viewModel))
        {
          base.Add(view, viewModel);
        }
        else
        {
          throw new InvalidOperationException(string.Format("A MatchingDictionary may only contain inheriters of \"IView\" as key and inheriters of \"ViewModelBase\" as a value. Actual type pair is {0},{1}", view, viewModel));
        }
      }
    }
  }
}
