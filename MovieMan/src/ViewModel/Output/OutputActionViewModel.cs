using FenraNix.Mvvm;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using MovieMan.Model.Output;
using FenraNix.Collections;

namespace MovieMan.ViewModel.Output
{
    /// <summary>
    /// Wraps any derivative of <see cref="OutputActionBase"/>.
    /// </summary>
    public abstract class OutputActionBaseViewModel : ViewModelBase, IWrapper<OutputActionBase>
    {
        /// <summary>
        /// Determines if the view model is wrapping the specified item.
        /// </summary>
        /// <param name="item">The item to compare with.</param>
        /// <returns>Always false.</returns>
        public bool IsWrapping(OutputActionBase item)
        {
            // The base wrapper has no model of its own, so it never matches; the derived classes
            // compare their own model instead.
            Debug.WriteLine("uh oh.");
            return false;
        }

        protected OutputActionBaseViewModel()
        { }
    }

    /// <summary>
    /// Wraps the <see cref="ArtworkTransferAction"/> class to provide view-specific members.
    /// </summary>
    public class ArtworkTransferActionViewModel : OutputActionBaseViewModel, IWrapper<ArtworkTransferAction>
    {
        private ArtworkTransferAction inner;

        /// <summary>
        /// Creates a new instance of the <see cref="ArtworkTransferActionViewModel"/> class.
        /// </summary>
        public ArtworkTransferActionViewModel()
        {
            // The parameterless constructor starts with a new default action, so a wrapper always
            // holds a model.
            Inner = new ArtworkTransferAction();
            InitShell();
        }

        /// <summary>
        /// Creates a new instance of the <see cref="ArtworkTransferActionViewModel"/> class.
        /// </summary>
        public ArtworkTransferActionViewModel(ArtworkTransferAction inner)
        {
            // The given action is wrapped as is; edits through this view model change that same
            // instance.
            Inner = inner;
            InitShell();
        }

        /// <summary>
        /// Gets or sets the source of the path: current or new path.
        /// </summary>
        public FileTransferManner Mode
        {
            get { return Inner.Mode; }
            set
            {
                Inner.Mode = value;
                OnPropertyChanged("Mode");
            }
        }

        /// <summary>
        /// Sets or gets a value indicating whether the media file path should be changed to the new location.
        /// </summary>
        public bool AdjustMediaFilePathAfterExecution
        {
            get { return Inner.AdjustMediaFilePathAfterExecution; }
            set
            {
                Inner.AdjustMediaFilePathAfterExecution = value;
                OnPropertyChanged("AdjustMediaFilePathAfterExecution");
            }
        }

        /// <summary>
        /// Sets or gets the new file name.
        /// </summary>
        public string NewFileName
        {
            get { return Inner.NewFileName; }
            set
            {
                Inner.NewFileName = value;
                OnPropertyChanged("NewFileName");
            }
        }

        /// <summary>
        /// Sets or gets a value indicating whether to overwrite the file in the new location without prompting.
        /// </summary>
        public bool OverwriteWithoutPrompt
        {
            get { return Inner.OverwriteWithoutPrompt; }
            set
            {
                Inner.OverwriteWithoutPrompt = value;
                OnPropertyChanged("OverwriteWithoutPrompt");
            }
        }

        /// <summary>
        /// Gets or sets the inner structure represented by the view model.
        /// </summary>
        protected ArtworkTransferAction Inner
        {
            get { return inner; }
            set { inner = value; }
        }



        /// <summary>
        /// Activates needed events and commands.
        /// </summary>
        public override void InitShell()
        { }

        public bool IsWrapping(ArtworkTransferAction item)
        {
            // Matching is by reference, so an equal but separate action does not count as wrapped.
            return Inner == item;
        }
    }

    /// <summary>
    /// Wraps the <see cref="FileTransferAction"/> class to provide view-specific members.
    /// </summary>
    public class FileTransferActionViewModel : OutputActionBaseViewModel, IWrapper<FileTransferAction>
    {
        private FileTransferAction inner;

        /// <summary>
        /// Creates a new instance of the <see cref="FileTransferActionViewModel"/> class.
        /// </summary>
        public FileTransferActionViewModel()
        {
            // The parameterless constructor starts with a new default action, so a wrapper always
            // holds a model.
            Inner = new FileTransferAction();
            InitShell();
        }

        /// <summary>
        /// Creates a new instance of the <see cref="FileTransferActionViewModel"/> class.
        /// </summary>
        public FileTransferActionViewModel(FileTransferAction inner)
        {
            // The given action is wrapped as is; edits through this view model change that same
            // instance.
            Inner = inner;
            InitShell();
        }

        /// <summary>
        /// Gets or sets the source of the path: current or new path.
        /// </summary>
        public FileTransferManner Mode
        {
            get { return Inner.Mode; }
            set
            {
                Inner.Mode = value;
                OnPropertyChanged("Mode");
            }
        }

        /// <summary>
        /// Sets or gets a value indicating whether the media file path should be changed to the new location.
        /// </summary>
        public bool AdjustMediaFilePathAfterExecution
        {
            get { return Inner.AdjustMediaFilePathAfterExecution; }
            set
            {
                Inner.AdjustMediaFilePathAfterExecution = value;
                OnPropertyChanged("AdjustMediaFilePathAfterExecution");
            }
        }

        /// <summary>
        /// Sets or gets the new file name.
        /// </summary>
        public string NewFileName
        {
            get { return Inner.NewFileName; }
            set
            {
                Inner.NewFileName = value;
                OnPropertyChanged("NewFileName");
            }
        }

        /// <summary>
        /// Sets or gets a value indicating whether to overwrite the file in the new location without prompting.
        /// </summary>
        public bool OverwriteWithoutPrompt
        {
            get { return Inner.OverwriteWithoutPrompt; }
            set
            {
                Inner.OverwriteWithoutPrompt = value;
                OnPropertyChanged("OverwriteWithoutPrompt");
            }
        }

        /// <summary>
        /// Gets or sets the inner structure represented by the view model.
        /// </summary>
        protected FileTransferAction Inner
        {
            get { return inner; }
            set { inner = value; }
        }



        /// <summary>
        /// Activates needed events and commands.
        /// </summary>
        public override void InitShell()
        { }

        public bool IsWrapping(FileTransferAction item)
        {
            // Matching is by reference, so an equal but separate action does not count as wrapped.
            return Inner == item;
        }
    }

    /// <summary>
    /// Wraps an output container and mirrors its list of actions as view models.
    /// </summary>
    public class OutputContainerViewModel : ViewModelBase
    {
        private bool isAddingActive;
        private WrapperObservableCollection<OutputActionBaseViewModel, OutputActionBase> singleOutputs;
        private InjectionCommand addToContainerCommand;
        private OutputContainer inner;

        public OutputContainerViewModel() : this(new OutputContainer())
        { }

        public OutputContainerViewModel(OutputContainer inner)
        {
            Inner = inner;
            // The wrapper collection follows Inner.SingleOutputs through the factory, so actions
            // are added to the model list and the view model list follows.
            SingleOutputs = new WrapperObservableCollection<OutputActionBaseViewModel, OutputActionBase>(Inner.SingleOutputs, new Factories.OutputActionFactory());
			InitShell();
        }



        public bool IsAddingActive
        {
            get => isAddingActive;
            set
            {
                isAddingActive = value;
                OnPropertyChanged("IsAddingActive");
            }
        }

        public WrapperObservableCollection<OutputActionBaseViewModel, OutputActionBase> SingleOutputs
        {
            get => singleOutputs;
            private set => singleOutputs = value;
        }

        /// <summary>
        /// Gets the command that adds a new output action; the parameter names the kind of action.
        /// </summary>
        public InjectionCommand AddToContainerCommand
        {
            get => addToContainerCommand;
            private set => addToContainerCommand = value;
        }

        protected OutputContainer Inner
        {
            get => inner;
            set => inner = value;
        }



        public override void InitShell()
        {
            // The command parameter is turned into text with ToString, so a null parameter throws
            // before an action can be added.
            AddToContainerCommand = new InjectionCommand(x => AddToContainer(x.ToString()));
        }

        /// <summary>
        /// Both the text shown in the view and the class name are accepted for each kind of action.
        /// </summary>
        private void AddToContainer(string className)
        {
            switch (className)
            {
                case "Transfer a media file":
                case "FileTransferAction":
                    // Actions are added to the model list only; the wrapper collection supplies
                    // the matching view model.
                    Inner.SingleOutputs.Add(new FileTransferAction());
                    break;
                case "Transfer an artwork file":
                case "ArtworkTransferAction":
                    Inner.SingleOutputs.Add(new ArtworkTransferAction());
                    break;
                case "Write a text file":
                case "WriteToTextFileAction":
                    Inner.SingleOutputs.Add(new WriteToTextFileAction());
                    break;
                default:
                    // Any other text throws, so a new kind of action needs its own case here.
                    throw new ArgumentException("Instance of \"" + className + "\" not known");
            }
        }
    }
}
