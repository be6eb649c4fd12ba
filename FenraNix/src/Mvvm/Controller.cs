using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Reflection;
using System.Windows.Threading;

using log4net;

namespace FenraNix.Mvvm
{ 
    /// <summary>
    /// Base for an application's controller. The constructor calls the abstract
    /// InitializeMatchingDictionary and RegisterWindows, so their overrides run before the derived
    /// constructor body and must not rely on state it sets.
    /// </summary>
    public abstract class Controller : INotifyPropertyChanged
    {
        #region fields

        private readonly RoutedEventHandler handler;

        private PropertyChangedEventHandler propertyChanged;

        private InjectionCommand closeTopLevelWindowCommand;

        private string[] commandLineArguments;

        private Dispatcher uiDispatcher;

        private Dictionary<int, Type> registeredWindows;
        
        private ViewToViewModelMatchingDictionary viewToViewModelDictionary;

        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region constructor
        protected Controller()
        {
            // Both dictionaries are created before the abstract registration calls below, because
            // those overrides fill them.
            RegisteredWindows = new Dictionary<int, Type>();
            ViewToViewModelDictionary = new ViewToViewModelMatchingDictionary();

            // The handler is kept in a field so ExecuteProgramStartedCallback can detach this same
            // delegate instance. An equal-looking new lambda would not be removed.
            handler = (s, a) => ExecuteProgramStartedCallback(s as Window);

            InitializeMatchingDictionary();

			RegisterWindows();

            // The command parameter is ignored. It always closes the last window in
            // Application.Current.Windows.
            CloseTopLevelWindowCommand = new InjectionCommand(x => RequestCloseTopLevelWindow());
        }
        #endregion

        #region notifications

        /// <summary>
        /// Lock-free subscription: read the field, build the combined delegate, then swap it in
        /// only if the field is still unchanged. Otherwise retry with the value another thread
        /// stored.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler expected;
                PropertyChangedEventHandler current = this.propertyChanged;
                do
                {
                    expected = current;
                    PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(expected, value);
                    current = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, combined, expected);
                }
                while (current != expected);
            }
            remove
            {
                PropertyChangedEventHandler expected;
                PropertyChangedEventHandler current = this.propertyChanged;
                do
                {
                    expected = current;
                    PropertyChangedEventHandler remaining = (PropertyChangedEventHandler)Delegate.Remove(expected, value);
                    current = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, remaining, expected);
                }
                while (current != expected);
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// Binding on this property to close the
        /// top level window of the selected visual tree.
        /// </summary>
        public InjectionCommand CloseTopLevelWindowCommand
        {
            get { return closeTopLevelWindowCommand; }
            private set { closeTopLevelWindowCommand = value; }
        }

        /// <summary>
        /// the passed command line arguments to the controller
        /// </summary>
        public string[] CommandLineArguments
        {
            get
            {
                return commandLineArguments;
            }
            set
            {
                commandLineArguments = value;
            }
        }

        /// <summary>
        /// Gets the dispatcher of the main window.
        /// </summary>
        public Dispatcher UiDispatcher
        {
            get { return uiDispatcher; }
            private set { uiDispatcher = value; }
        }

        /// <summary>
        /// This Dictionary provides a list of registered
        /// Windows using an int as an identifier.
        /// </summary>
        protected Dictionary<int, Type> RegisteredWindows
        {
            get { return registeredWindows; }
            private set { registeredWindows = value; }
        }

        /// <summary>
        /// This Dictionary contains the entries which
        /// are used to match <c>IViews</c> to their 
        /// Viewmodel (<c>ViewModelBase</c>) counter parts.
        /// Use this to match Viewmodels to their Views.
        /// <b>Note: This MatchingDictionary is different to the
        /// one used in the <c>ViewModelLocator</c>!</b>
        /// </summary>
        protected ViewToViewModelMatchingDictionary ViewToViewModelDictionary
        {
            get { return viewToViewModelDictionary; }
            private set { viewToViewModelDictionary = value; }
        }
        #endregion

        #region public
        /// <summary>
        /// Method to start up the Controller.
        /// </summary>
        /// <param name="arguments">The cmdline arguments.</param>
        public virtual void DoStartup(string[] arguments = null)
        {
            CommandLineArguments = arguments;

            // The main window is built from the entry returned by GetMainWindowDictionaryEntry. No
            // view models are passed, so each IView found gets a new instance of its mapped view
            // model.
            Window mainWindow = InitRegisteredWindowKind(GetMainWindowDictionaryEntry());

            DoPrelaunchTasks(mainWindow);

            // Attached before ShowDialog, because ShowDialog blocks until the window closes and
            // Loaded fires while it is open.
            mainWindow.Loaded += handler;

            mainWindow.ShowDialog();

            // Runs only after the main window has closed, since ShowDialog blocks until then.
            DoAdditionalPostLaunchTasks(mainWindow);
        }

        /// <summary>
        /// Closes the top level window. Since the program ends here
        /// if no windows are open anymore, this action will also
        /// end the program.
        /// </summary>
        public void RequestCloseTopLevelWindow()
        {
            // Closes the last entry of the application's window collection, not necessarily the
            // active one.
            Application.Current.Windows[Application.Current.Windows.Count - 1].Close();
        }

        /// <summary>
        /// This method creates a new Window (if not found in RegisteredObjects raises Exception)
        /// finds its IViews whether a view matches the given collection. If no matching view model
        /// could be found in the collection new will be initialized.
        /// </summary>
        /// <param name="window">The int with which the Window is registered.</param>
        /// <param name="viewModels">The view models.</param>
        /// <returns>The dialog result if opened as a dialog, otherwise true.</returns>
        public bool InitAndOpenRegisteredWindowKind(int window, bool isDialog, params ViewModelBase[] viewModels)
        {
            Window result = GetInitializedWindow(window, viewModels);

            if (isDialog)
            {
                // A null dialog result counts as false.
                return result.ShowDialog() ?? false;
            }
            else
            {
                result.Show();
                return true;
            }
        }

        /// <summary>
        /// This method creates a new Window (if not found in registeredObjects raises Exception)
        /// finds its IViews whether a view matches the given collection. If no matching view model
        /// could be found in the collection new will be initialized.
        /// </summary>
        /// <param name="window">The int with which the Window is registered.</param>
        /// <param name="viewModels">The view models.</param>
        /// <returns>The initialized window.</returns>
        public Window InitRegisteredWindowKind(int window, params ViewModelBase[] viewModels)
        {
            return GetInitializedWindow(window, viewModels);
        }

        /// <summary>
        /// Depth-first search that follows only Panel children and ContentControl content. The
        /// first DataContext whose runtime type equals viewModelType exactly is returned, so
        /// subclasses do not match. Returns null when nothing is found or baseElement is null.
        /// </summary>
        public ViewModelBase SearchViewModel(FrameworkElement baseElement, Type viewModelType)
        {
            if (baseElement == null)
            {
                return null;
            }

            if (baseElement.DataContext != null && baseElement.DataContext.GetType() == viewModelType)
            {
                return baseElement.DataContext as ViewModelBase;
            }
            else if (baseElement is Panel)
            {
                foreach (FrameworkElement child in (baseElement as Panel).Children)
                {
                    ViewModelBase searchResult = SearchViewModel(child, viewModelType);
                    if (searchResult != null)
                    {
                        return searchResult;
                    }
                }
            }
            else if (baseElement is ContentControl)
            {
                ViewModelBase searchResult = SearchViewModel((baseElement as ContentControl).Content as FrameworkElement, viewModelType);
                if (searchResult != null)
                {
                    return searchResult;
                }
            }
            return null;
        }

        #endregion

        #region OnProperty

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region events

        /// <summary>
        /// Provides a method to implement additional tasks that should
        /// be done between executing the base class prelaunch tasks and
        /// between showing the main window.
        /// </summary>
        /// <param name="mainWindow"></param>
        protected virtual void DoAdditionalPrelaunchTasks(Window mainWindow)
        {
        }

        /// <summary>
        /// Provides a method to implement additional tasks that should
        /// be done after the main window is closed.
        /// </summary>
        /// <param name="mainWindow"></param>
        protected virtual void DoAdditionalPostLaunchTasks(Window mainWindow)
        {
        }

        /// <summary>
        /// This callback can be implemented to do some work
        /// after the program has started but hasn't done so entirely
        /// (e.g. Mainwindow is opened but not focussed)
        /// </summary>
        protected virtual void ProgramStartedCallback()
        {
        }

        #endregion

        #region implementable

        /// <summary>
        /// This method must be implemented to return the entry in
        /// the registeredWindows dictionary of the window that should
        /// be the application main window.
        /// </summary>
        /// <returns>The dictionary entry of the main window</returns>
        protected abstract int GetMainWindowDictionaryEntry();

        /// <summary>
        /// This callback is invoked whenever a new ViewModel/View
        /// instance is created. Use this to add command triggers.
        /// </summary>
        /// <param name="viewModel">The viewmodel just created.</param>
        /// <param name="view">The view into which this viewmodel is dropped.</param>
        protected abstract void OnViewModelAssociation(ViewModelBase viewModel, IView view);

        /// <summary>
        /// This method must be implemented to initialize the
        /// <c>ViewToViewModelMatchingDictionary</c>.
        /// <b>Note: This MatchingDictionary is different to the
        /// one used in the <c>ViewModelLocator</c>!</b>
        /// </summary>
        protected abstract void InitializeMatchingDictionary();

        protected abstract void RegisterWindows();

        #endregion

        #region private

        /// <summary>
        /// ProgramStartedCallback runs on a BackgroundWorker thread, so overrides must go through
        /// UiDispatcher to touch UI elements. Detaching the handler makes it run once per startup,
        /// even if Loaded fires again.
        /// </summary>
        private void ExecuteProgramStartedCallback(Window mainWindow)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler((s, a) => ProgramStartedCallback());
            worker.RunWorkerAsync();
            mainWindow.Loaded -= handler;
        }

        private Window GetInitializedWindow(int window, params ViewModelBase[] viewModels)
        {
            // An id that was never registered throws KeyNotFoundException here.
            Type windowType = RegisteredWindows[window];

            // This check is outside the try, so its message is not replaced by the wrapping below.
            if (!typeof(Window).IsAssignableFrom(windowType))
            {
                throw new InvalidOperationException("A window was registered but it's not a window...");
            }
            try
            {
                Window result = (Window)Activator.CreateInstance(windowType);
                RecursiveIViewSearch(result, viewModels);

                return result;
            }
            catch (Exception ex)
            {
                // Any failure, in construction or in the view search below, ends up here. The
                // actual cause is in the inner exception.
                throw new InvalidOperationException("No parameterless constructor for window type", ex);
            }
        }

        private void DoPrelaunchTasks(Window mainWindow)
        {
            // The application shuts down once its main window closes, even if other windows are
            // still open.
            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;

            // UiDispatcher stays null until DoStartup reaches this point.
            UiDispatcher = mainWindow.Dispatcher;

            RecursiveIViewSearch(mainWindow);

            DoAdditionalPrelaunchTasks(mainWindow);
        }

        /// <summary>
        /// Walks only Panel.Children and ContentControl.Content. Views inside other containers,
        /// such as a Border or an ItemsControl, are not reached.
        /// </summary>
        private void RecursiveIViewSearch(object baseElement, params ViewModelBase[] viewModels)
        {
            if (baseElement is IView)
            {
                OnIViewFoundInView(baseElement as IView, viewModels);
            }

            // This is a plain if, not else-if, so an IView that is itself a Panel or
            // ContentControl is still searched for nested IViews.
            if (baseElement is Panel)
            {
                foreach (object child in (baseElement as Panel).Children)
                {
                    RecursiveIViewSearch(child, viewModels);
                }
            }
            else if (baseElement is ContentControl)
            {
                RecursiveIViewSearch((baseElement as ContentControl).Content, viewModels);
            }
        }

        private void OnIViewFoundInView(IView searchResult, params ViewModelBase[] viewModels)
        {
            // Lookup uses the exact runtime type of the view. A subclass of a registered view is
            // treated as unknown and throws below.
            if (ViewToViewModelDictionary.ContainsKey(searchResult.GetType()))
            {
                Type viewModelType = ViewToViewModelDictionary[searchResult.GetType()];

                ViewModelBase viewModel;
                // Passed view models are matched by Type.GUID, and the first instance of a type
                // wins. The same instance is reused for every view mapped to that type, and passed
                // instances whose type matches no view are ignored.
                if (viewModels.Select(x => x.GetType().GUID).Contains(viewModelType.GUID))
                {
                    viewModel = viewModels.First(x => x.GetType().GUID == viewModelType.GUID);
                }
                else
                {
                    // A view model created here needs a public parameterless constructor, or
                    // Activator throws.
                    viewModel = Activator.CreateInstance(viewModelType) as ViewModelBase;
                }

                // The DataContext is set before InitShell and before OnViewModelAssociation, so
                // both see a view that is already bound.
                searchResult.DataContext = viewModel;
                viewModel.InitShell();

                OnViewModelAssociation(viewModel, searchResult);
            }
            else
            {
                // Logged first, then thrown, so the failure is recorded even if a caller swallows
                // the exception.
                Logger.Error(String.Format("Unknown IView derivant \"{0}\" found in MainWindow. This is an build-error - better file a bug report.", searchResult.GetType()));
                throw new NotSupportedException(String.Format("Unknown IView derivant \"{0}\" found in MainWindow. This is an build-error - better file a bug report.", searchResult.GetType()));
            }
        }

        #endregion

        #region helper classes

        /// <summary>
        /// This Add hides Dictionary.Add rather than overriding it. The type check runs only when
        /// Add is called through this type, not through the indexer or a base-typed reference.
        /// </summary>
        public class ViewToViewModelMatchingDictionary : Dictionary<Type, Type>
        {
            public void Add(Type view, Type viewModel)
            {
                // IsAssignableFrom accepts implementers and subclasses, including abstract types.
                // A duplicate view key throws ArgumentException from base.Add.
                if (typeof(IView).IsAssignableFrom(view) && typeof(ViewModelBase).IsAssignableFrom(viewModel))
                {
                    base.Add(view, viewModel);
                }
                else
                {
                    throw new InvalidOperationException(String.Format(
                        "A MatchingDictionary may only contain inheriters of \"IView\" as key" +
                        " and inheriters of \"ViewModelBase\" as a value. Actual type pair is {0},{1}", view, viewModel));
                }
            }
        }
        #endregion
    }
}
