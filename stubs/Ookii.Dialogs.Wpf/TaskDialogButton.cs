// Replacement for Ookii.Dialogs.Wpf.TaskDialogButton, ButtonType and TaskDialogButtonStyle (the
// Ookii.Dialogs.Wpf package is not served here), written from their callers in MovieMan
// (UserPromtHelper, ProgramSettingsViewModel).
namespace Ookii.Dialogs.Wpf
{
    /// <summary>
    /// Kind of a task dialog button: a button with its own text, or a standard one.
    /// </summary>
    public enum ButtonType
    {
        /// <summary>A button with the text given to its constructor.</summary>
        Custom,
        /// <summary>The standard Cancel button; Escape and closing the dialog choose it.</summary>
        Cancel
    }

    /// <summary>
    /// How the custom buttons of a task dialog are laid out.
    /// </summary>
    public enum TaskDialogButtonStyle
    {
        /// <summary>All buttons in a row at the bottom.</summary>
        Standard,
        /// <summary>Custom buttons as wide link-like buttons under the content; standard buttons stay at the bottom.</summary>
        CommandLinks
    }

    /// <summary>
    /// A button of a <see cref="TaskDialog"/>. ShowDialog returns the instance that was clicked.
    /// </summary>
    public class TaskDialogButton
    {
        /// <summary>
        /// Creates a custom button with the given text.
        /// </summary>
        public TaskDialogButton(string text)
        {
            Text = text;
            ButtonType = ButtonType.Custom;
        }

        /// <summary>
        /// Creates a standard button.
        /// </summary>
        public TaskDialogButton(ButtonType type)
        {
            ButtonType = type;
            Text = type == ButtonType.Cancel ? "Cancel" : type.ToString();
        }

        /// <summary>
        /// Gets the text shown on the button.
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// Gets the kind of the button.
        /// </summary>
        public ButtonType ButtonType { get; private set; }
    }
}
