/*
 * Wraps a media file for list display, adding a process name property and an ActivateCommand that
 * asks the controller to navigate to this item.
 */
using FenraNix.Mvvm;
using MovieMan.Model;

namespace MovieMan.ViewModel
{
    public class MediaFileHandleViewModel : MediaFileViewModel
    {
        string processName;

        public string ProcessName
        {
            get { return processName; }
            set
            {
                processName = value;
                OnPropertyChanged("ProcessName");
            }
        }

        public InjectionCommand ActivateCommand { get; private set; }

        public MediaFileHandleViewModel(MediaFile source) : base(source)
        { }

        public override void InitShell()
        {
            base.InitShell();

            // Built in InitShell after the base setup; the command parameter is ignored.
            ActivateCommand = new InjectionCommand(x => Activate());
        }

        void Activate()
        {
            Controller.Current.NavigateToItem(this);
        }

    }
}
