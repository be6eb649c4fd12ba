/*
 * Base for view models that raises PropertyChanged by name and, while a debugger is attached, logs
 * an error when that name matches no public property of the runtime type. Subclasses supply
 * InitShell and may put one-time work in DoLateCommandListeningInit, which
 * CheckLateCommandListeningInit runs at most once per instance.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using log4net;

namespace MovieMan.ViewModel
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        private bool lateInitDone = false;
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (Debugger.IsAttached && GetType().GetProperty(propertyName) == null)
                Logger.Error("Property " + propertyName + " not found on " + GetType().Name);

            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        public abstract void InitShell();

        protected virtual void CheckLateCommandListeningInit()
        {
            if (lateInitDone == false)
            {
                DoLateCommandListeningInit();
                // The flag is set only after the call returns, so if DoLateCommandListeningInit
                // throws, the next check runs it again.
                lateInitDone = true;
            }
        }

        protected virtual void DoLateCommandListeningInit()
        {
            
        }
    }
}
