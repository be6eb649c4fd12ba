// Replacement for Ookii.Dialogs.Wpf.VistaFolderBrowserDialog (the Ookii.Dialogs.Wpf package is not served
// here), written from its callers in MovieMan (UserPromtHelper, UpdateWindow). It hands on to the
// Windows Forms folder browser.
using System.Windows;
using System.Windows.Interop;
using WinForms = System.Windows.Forms;

namespace Ookii.Dialogs.Wpf
{
    /// <summary>
    /// Lets the user pick a folder. Shows System.Windows.Forms.FolderBrowserDialog, owned by the
    /// active WPF window when there is one.
    /// </summary>
    public class VistaFolderBrowserDialog
    {
        /// <summary>
        /// Creates the dialog; the new folder button is shown unless switched off.
        /// </summary>
        public VistaFolderBrowserDialog()
        {
            ShowNewFolderButton = true;
        }

        /// <summary>
        /// Gets or sets the text shown above the folder tree.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets whether the dialog offers a button to create a new folder.
        /// </summary>
        public bool ShowNewFolderButton { get; set; }

        /// <summary>
        /// Gets or sets whether the description is meant as the dialog's title. The Windows Forms
        /// dialog of .NET Framework has no title of its own, so the description is shown in the
        /// dialog either way.
        /// </summary>
        public bool UseDescriptionForTitle { get; set; }

        /// <summary>
        /// Gets or sets the selected folder. A value set before ShowDialog is the folder selected
        /// when the dialog opens.
        /// </summary>
        public string SelectedPath { get; set; }

        /// <summary>
        /// Shows the dialog modally.
        /// </summary>
        /// <returns><c>true</c> if the user chose a folder (then in SelectedPath), <c>false</c> otherwise</returns>
        public bool? ShowDialog()
        {
            using (var dialog = new WinForms.FolderBrowserDialog())
            {
                dialog.Description = Description ?? string.Empty;
                dialog.ShowNewFolderButton = ShowNewFolderButton;
                if (!string.IsNullOrEmpty(SelectedPath))
                {
                    dialog.SelectedPath = SelectedPath;
                }

                Window owner = DialogOwner.ActiveWindow();
                WinForms.DialogResult result = owner != null
                    ? dialog.ShowDialog(new Win32Owner(new WindowInteropHelper(owner).Handle))
                    : dialog.ShowDialog();

                if (result != WinForms.DialogResult.OK)
                {
                    return false;
                }
                SelectedPath = dialog.SelectedPath;
                return true;
            }
        }

        /// <summary>
        /// Presents a WPF window's handle as a Windows Forms owner.
        /// </summary>
        private sealed class Win32Owner : WinForms.IWin32Window
        {
            public Win32Owner(System.IntPtr handle)
            {
                Handle = handle;
            }

            public System.IntPtr Handle { get; private set; }
        }
    }
}
