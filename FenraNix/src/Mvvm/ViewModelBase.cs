using System.ComponentModel;
using System.Reflection;
using log4net;

namespace FenraNix.Mvvm
{
    /// <summary>
    /// Base class for ViewModels which implements the <see cref="INotifyPropertyChanged"/> interface.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {

        #region Member variables

        /// <summary>
        /// Indicates whether <see cref="DoLateCommandListeningInit"/> has been called.
        /// </summary>
        private bool lateInitDone = false;
        /// <summary>
        /// The logger is named after ViewModelBase, not after the derived class raising the event.
        /// </summary>
        private readonly static ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region Events

        /// <summary>
        /// Raised when a property of the instance changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Event handlers

        /// <summary>
        /// Fires the <see cref="PropertyChanged"/> event for a given property.
        /// </summary>
        /// <param name="propertyName">Name of the property which has changed. Must be an existing property name of the calling class (and not a base class).</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // An unknown name is only logged, and the event is still raised with it. A null name
            // throws ArgumentNullException here, so null cannot signal that all properties
            // changed.
            if (GetType().GetProperty(propertyName) == null)
            {
                Logger.Error("Property " + propertyName + " not found on " + GetType().Name);
            }
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Initialize the parent window.
        /// </summary>
        public abstract void InitShell();

        /// <summary>
        /// Call <see cref="DoLateCommandListeningInit"/> if it hasn't already been called.
        /// </summary>
        protected virtual void CheckLateCommandListeningInit()
        {
            // The flag is set only after the call returns, so if the call throws, the next check
            // runs it again.
            if (!lateInitDone)
            {
                DoLateCommandListeningInit();
                lateInitDone = true;
            }
        }

        /// <summary>
        /// Do post-constructor initialization which depends on derived classes.
        /// </summary>
        protected virtual void DoLateCommandListeningInit()
        {
        }
    }
}
