/*
 * Gives the output-script manager view a single view model built over OutputManager.Current. The
 * first read of Current constructs it. Construction wraps the manager's script list in a
 * WrapperObservableCollection whose factory supplies an OutputScriptViewModel for each
 * OutputScript. InitShell then creates commands that forward to the model. The add and remove
 * commands edit Inner.Scripts, the list Scripts is built over.
 */
using FenraNix.Mvvm;
using System;
using FenraNix.Collections;
using MovieMan.Model.Output;

namespace MovieMan.ViewModel.Output
{
    public class OutputManagerViewModel: ViewModelBase
    {
        /// <summary>
        /// Created on the first read of Current and then reused for every later read.
        /// </summary>
        private static OutputManagerViewModel singleton;
        private WrapperObservableCollection<OutputScriptViewModel, OutputScript> scripts;
        private InjectionCommand saveCommand;
        private InjectionCommand reloadCommand;
        private InjectionCommand addScriptCommand;
        private InjectionCommand addDefaultScriptsCommand;
        private InjectionCommand removeScriptCommand;
        private InjectionCommand showHelpCommand;
        private OutputManager inner;



        private OutputManagerViewModel()
        {
            // Inner must be set before Scripts on the next line, because the wrapper collection is
            // built over Inner.Scripts.
            Inner = OutputManager.Current;

            Scripts = new WrapperObservableCollection<OutputScriptViewModel, OutputScript>(Inner.Scripts, new Factories.OutputScriptViewModelFactory());
            InitShell();
        }



        /// <summary>
        /// Gets the singleton instance of the view model.
        /// </summary>
        public static OutputManagerViewModel Current => singleton ?? (singleton = new OutputManagerViewModel());

        public WrapperObservableCollection<OutputScriptViewModel, OutputScript> Scripts
        {
            get => scripts;
            private set => scripts = value;
        }

        /// <summary>
        /// Sets the right top corner button command.
        /// </summary>
        public InjectionCommand SaveCommand
        {
            get => saveCommand;
            private set => saveCommand = value;
        }

        public InjectionCommand ReloadCommand
        {
            get => reloadCommand;
            private set => reloadCommand = value;
        }

        public InjectionCommand AddScriptCommand
        {
            get => addScriptCommand;
            private set => addScriptCommand = value;
        }

        public InjectionCommand AddDefaultScriptsCommand
        {
            get => addDefaultScriptsCommand;
            private set => addDefaultScriptsCommand = value;
        }

        public InjectionCommand RemoveScriptCommand
        {
            get => removeScriptCommand;
            private set => removeScriptCommand = value;
        }

        public InjectionCommand ShowHelpCommand
        {
            get => showHelpCommand;
            private set => showHelpCommand = value;
        }

        /// <summary>
        /// Gets or sets the inner model structure.
        /// </summary>
        protected OutputManager Inner
        {
            get => inner;
            set => inner = value;
        }

        /// <summary>
        /// Activates needed events and commands.
        /// </summary>
        public override void InitShell()
        {
            SaveCommand = new InjectionCommand(x => Inner.Save());
            ReloadCommand = new InjectionCommand(x => Inner.Load());

            // Each new script starts with the name "untitled", so adding several in a row gives
            // duplicate names.
            AddScriptCommand = new InjectionCommand(x => Inner.Scripts.Add(new OutputScript { Name = "untitled" }));
            // The parameter must be an OutputScriptViewModel, otherwise the cast throws. Its
            // position in Scripts is used as the index into Inner.Scripts, so this relies on both
            // lists staying in the same order. A view model that is not in Scripts gives an index
            // of -1.
            RemoveScriptCommand = new InjectionCommand(x => Inner.Scripts.RemoveAt(Scripts.IndexOf((OutputScriptViewModel)x)));
            ShowHelpCommand = new InjectionCommand(x => Controller.Current.InitAndOpenRegisteredWindowKind(WindowKind.OutputHelpWindow, false, new ViewModelBase[0]));

            AddDefaultScriptsCommand = new InjectionCommand(x => Inner.AddDefaultScripts());
        }
    }
}
