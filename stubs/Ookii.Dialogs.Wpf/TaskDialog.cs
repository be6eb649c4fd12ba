// Replacement for Ookii.Dialogs.Wpf.TaskDialog (the Ookii.Dialogs.Wpf package is not served here),
// written from its callers in MovieMan (UserPromtHelper, ProgramSettingsViewModel). It shows the main
// instruction, the content and the buttons in a plain WPF window built in code.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Ookii.Dialogs.Wpf
{
    /// <summary>
    /// A dialog with a main instruction, a content text and buttons; ShowDialog returns the button
    /// the user clicked.
    /// </summary>
    public class TaskDialog : IDisposable
    {
        private Window window;
        private bool disposed;

        /// <summary>
        /// Creates an empty dialog.
        /// </summary>
        public TaskDialog()
        {
            Buttons = new Collection<TaskDialogButton>();
        }

        /// <summary>
        /// Gets whether task dialogs can be shown. This replacement draws its own WPF window, so
        /// it can wherever WPF runs.
        /// </summary>
        public static bool OSSupportsTaskDialogs
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the buttons, in the order they are shown.
        /// </summary>
        public Collection<TaskDialogButton> Buttons { get; private set; }

        /// <summary>
        /// Gets or sets whether the dialog can be closed (Escape, the close box) without a Cancel
        /// button; ShowDialog then returns null.
        /// </summary>
        public bool AllowDialogCancellation { get; set; }

        /// <summary>
        /// Gets or sets how the custom buttons are laid out.
        /// </summary>
        public TaskDialogButtonStyle ButtonStyle { get; set; }

        /// <summary>
        /// Gets or sets the text under the main instruction.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Gets or sets the headline of the dialog.
        /// </summary>
        public string MainInstruction { get; set; }

        /// <summary>
        /// Shows the dialog modally, owned by the active window.
        /// </summary>
        /// <returns>The clicked button; the Cancel button if the dialog was closed and has one;
        /// otherwise null</returns>
        public TaskDialogButton ShowDialog()
        {
            // Like the package, it can be called from a worker thread: the window is shown on the
            // application's UI thread, and the clicked button comes back.
            if (Application.Current != null && !Application.Current.Dispatcher.CheckAccess())
            {
                return Application.Current.Dispatcher.Invoke(() => ShowDialog());
            }
            if (disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
            if (Buttons.Count == 0 && !AllowDialogCancellation)
            {
                throw new InvalidOperationException("A task dialog needs a button or AllowDialogCancellation.");
            }

            TaskDialogButton result = null;
            TaskDialogButton cancelButton = Buttons.FirstOrDefault(b => b.ButtonType == ButtonType.Cancel);
            Assembly entry = Assembly.GetEntryAssembly();

            window = new Window
            {
                Title = entry != null ? entry.GetName().Name : string.Empty,
                SizeToContent = SizeToContent.WidthAndHeight,
                MaxWidth = 560,
                MinWidth = 320,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = DialogOwner.ActiveWindow()
            };
            if (window.Owner == null)
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            var text = new StackPanel { Margin = new Thickness(12) };
            text.Children.Add(new TextBlock
            {
                Text = MainInstruction ?? string.Empty,
                FontSize = 16,
                Foreground = Brushes.DarkBlue,
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 0, 0, 8)
            });
            text.Children.Add(new TextBlock { Text = Content ?? string.Empty, TextWrapping = TextWrapping.Wrap });

            var buttonRow = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(12, 0, 12, 12)
            };

            foreach (TaskDialogButton button in Buttons)
            {
                TaskDialogButton clicked = button;
                bool asCommandLink = ButtonStyle == TaskDialogButtonStyle.CommandLinks && button.ButtonType == ButtonType.Custom;
                var control = new Button
                {
                    Content = button.Text,
                    IsCancel = button == cancelButton,
                    MinWidth = 75,
                    Padding = new Thickness(8, 2, 8, 2)
                };
                control.Click += (s, e) =>
                {
                    result = clicked;
                    window.DialogResult = true;
                };
                if (asCommandLink)
                {
                    control.HorizontalContentAlignment = HorizontalAlignment.Left;
                    control.FontSize = 14;
                    control.Padding = new Thickness(12, 6, 12, 6);
                    control.Margin = new Thickness(12, 0, 0, 6);
                    text.Children.Add(control);
                }
                else
                {
                    control.Margin = new Thickness(6, 0, 0, 0);
                    buttonRow.Children.Add(control);
                }
            }
            // The first custom button takes Enter.
            Button first = text.Children.OfType<Button>().Concat(buttonRow.Children.OfType<Button>()).FirstOrDefault(b => !b.IsCancel);
            if (first != null)
            {
                first.IsDefault = true;
            }

            if (cancelButton == null && AllowDialogCancellation)
            {
                window.PreviewKeyDown += (s, e) =>
                {
                    if (e.Key == Key.Escape)
                    {
                        window.Close();
                    }
                };
            }
            window.Closing += (s, e) =>
            {
                // Closing without a button: the Cancel button if there is one, nothing if
                // cancellation is allowed or the dialog is disposed, otherwise the window stays open.
                if (result == null)
                {
                    if (cancelButton != null)
                    {
                        result = cancelButton;
                    }
                    else if (!AllowDialogCancellation && !disposed)
                    {
                        e.Cancel = true;
                    }
                }
            };

            var layout = new DockPanel();
            DockPanel.SetDock(buttonRow, Dock.Bottom);
            layout.Children.Add(buttonRow);
            layout.Children.Add(text);
            window.Content = layout;

            try
            {
                window.ShowDialog();
            }
            finally
            {
                window = null;
            }
            return result;
        }

        /// <summary>
        /// Closes the dialog if it is still open; the dialog cannot be shown afterwards.
        /// </summary>
        public void Dispose()
        {
            disposed = true;
            if (window != null)
            {
                window.Close();
                window = null;
            }
        }
    }
}
