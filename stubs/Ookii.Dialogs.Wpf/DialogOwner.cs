// Part of the replacement for the Ookii.Dialogs.Wpf package (not served here), written from its
// callers in MovieMan: finds the window a dialog belongs to.
using System.Linq;
using System.Windows;

namespace Ookii.Dialogs.Wpf
{
    internal static class DialogOwner
    {
        /// <summary>
        /// Gets the application's active window, or its main window, or null when there is no
        /// WPF application or no visible window.
        /// </summary>
        public static Window ActiveWindow()
        {
            if (Application.Current == null)
            {
                return null;
            }
            Window active = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            if (active != null)
            {
                return active;
            }
            Window main = Application.Current.MainWindow;
            return main != null && main.IsVisible ? main : null;
        }
    }
}
