using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MovieMan.Extensions;
using MovieMan.Model;
using MovieMan.ViewModel;
using MovieMan.ViewModel.Updater;
using Ookii.Dialogs.Wpf;
using Microsoft.Win32;

namespace MovieMan.View {
    /// <summary>
    /// Singleton that wraps every modal prompt, so callers can ask the user for input without
    /// creating dialogs themselves.
    /// </summary>
    public class UserPromtHelper {

        private static UserPromtHelper instance;

        private UserPromtHelper() {
        }

        public static UserPromtHelper Current
        {
            get { 
                // Lazily created on first access. There is no locking, so only the UI thread
                // should use this, which the dialogs require anyway.
                return instance ?? (instance = new UserPromtHelper());
            }
        }

        //Helper functions to ask the user for things like filenames

        /// <summary>Prompts the user to choose a file to save to</summary>
        /// <param name="fileName">The selected file name, empty if the user cancelled</param>
        /// <param name="title">The dialogs title</param>
        /// <param name="extensions">The filter descriptions with their patterns</param>
        /// <returns><c>true</c> if the user selected a file, <c>false</c> otherwise</returns>
        public bool PromptFileSave(out string fileName, string title, Dictionary<string, string> extensions) {
            // DefaultExt is taken from the pattern of the first dictionary entry, so an empty
            // dictionary throws here before any dialog is shown.
            SaveFileDialog dialog = new SaveFileDialog {
                DefaultExt = extensions[extensions.Keys.First()],
                Title = title
            };
            //build the filter from the descriptions and their patterns
            List<string> descriptions = extensions.Keys.ToList();
            List<string> patterns = extensions.Values.ToList();
            // Each entry becomes "description|pattern" and the entries are joined with "|". For
            // example, {"Movie list": "*.xml", "All": "*.*"} gives "Movie list|*.xml|All|*.*". A
            // description or pattern containing "|" would break the pairs.
            IEnumerable<string> filters = descriptions.Zip(patterns, (description, pattern) => string.Format("{0}|{1}", description, pattern));
            dialog.Filter = string.Join("|", filters);
            // The dialog's filter index is one-based, so 0 leaves the first filter selected.
            dialog.FilterIndex = 0;

            // ShowDialog returns a nullable bool, and both null and false count as cancelled.
            bool selected = dialog.ShowDialog() == true;
            fileName = selected ? dialog.FileName : string.Empty;
            return selected;
        }

        /// <summary>Shows an error message to the user</summary>
        /// <param name="title">The message box title</param>
        /// <param name="message">The error message</param>
        public void PromptError(string title, string message) {
            MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>Asks the user a yes or no question</summary>
        /// <param name="title">The message box title</param>
        /// <param name="message">The question</param>
        /// <returns><c>true</c> if the user answered yes, <c>false</c> otherwise</returns>
        public bool PromptQuestion(string title, string message) {
            return MessageBox.Show(message, title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        /// <summary>Prompts the user to open one or more files</summary>
        /// <param name="fileNames">The selected file names</param>
        /// <param name="multiselect">if set to <c>true</c> the user may select several files</param>
        /// <param name="title">The dialogs title</param>
        /// <param name="extensions">The filter descriptions with their patterns</param>
        /// <returns><c>true</c> if the user selected files, <c>false</c> otherwise</returns>
        public bool PromptOpenFile(out List<string> fileNames, bool multiselect, string title, Dictionary<string, string> extensions) {
            OpenFileDialog dialog = new OpenFileDialog {
                Multiselect = multiselect,
                Title = title
            };
            //build the filter from the descriptions and their patterns
            List<string> descriptions = extensions.Keys.ToList();
            List<string> patterns = extensions.Values.ToList();
            // The filter string is built the same way as in PromptFileSave.
            IEnumerable<string> filters = descriptions.Zip(patterns, (description, pattern) => string.Format("{0}|{1}", description, pattern));
            dialog.Filter = string.Join("|", filters);
            dialog.FilterIndex = 0;

            if(dialog.ShowDialog() == true) {
                fileNames = dialog.FileNames.ToList();
                return true;
            }
            // On cancel the list is null, not empty, so callers must check the return value before
            // using it.
            fileNames = null;
            return false;
        }

        /// <summary>Prompts the user to open an folder</summary>
        /// <param name="title">The dialogs title</param>
        /// <param name="allowNewFolder">if set to <c>true</c> adds a button to the dialog to create a new folder</param>
        /// <param name="directory">The selected directory name</param>
        /// <returns><c>true</c> if the user selected a folder, <c>false</c> otherwise</returns>
        public bool PromptOpenFolder(out string directory, bool allowNewFolder, string title) {
            //show the dialog
            VistaFolderBrowserDialog dialog = new VistaFolderBrowserDialog {
                Description = title,
                ShowNewFolderButton = allowNewFolder,
                UseDescriptionForTitle = true
            };
            if(dialog.ShowDialog() == true) {
                //if the user selected a folder return it
                directory = dialog.SelectedPath;
                return true;
            }
            //otherwise return false
            directory = null;
            return false;
        }

        /// <summary>
        /// Prompts to overwrite a file with other filenames
        /// </summary>
        /// <param name="filename">The file to be overwriten</param>
        /// <param name="overwritingFile">The file that should be written</param>
        /// <param name="canAppend">if set to <c>true</c> offers appending the file as an answer</param>
        public FileExistsBehaviour PromptOverwriteFile(string filename, string overwritingFile, bool canAppend ) {
            // TaskDialog is only available on Vista and later. Older systems fall back to a
            // message box, which cannot have custom button captions.
            if (TaskDialog.OSSupportsTaskDialogs)
            {
                //on Windows Vista or higher use the task dialog
                using (TaskDialog dialog = new TaskDialog())
                {
                    //Create the three buttons
                    TaskDialogButton appendButton = new TaskDialogButton("Append");
                    TaskDialogButton overwriteButton = new TaskDialogButton("Overwrite");
                    TaskDialogButton skipButton = new TaskDialogButton("Skip");
                    //add the both first buttons
                    dialog.Buttons.Add(skipButton);
                    dialog.Buttons.Add(overwriteButton);
                    //if the action is allowed to append add this answer
                    if (canAppend) {
                        // The Append button is only added when canAppend is true, so Append can
                        // only come back from this branch when the caller allows it.
                        dialog.Buttons.Add(appendButton);
                    }

                    //configure the rest of the dialog
                    dialog.AllowDialogCancellation = true;
                    dialog.ButtonStyle = TaskDialogButtonStyle.Standard;
                    dialog.Content = string.Format("The file {0} does already exist. Replace it with the file {1}?", filename, overwritingFile );
                    dialog.MainInstruction = "Overwrite existing file?";
                    // Closing or cancelling the dialog returns no matching button and falls
                    // through to Skip.
                    TaskDialogButton result = dialog.ShowDialog();
                    //get the clicked button
                    if ( result == appendButton ) {
                        //if its the append button, append
                        return FileExistsBehaviour.Append;
                    }
                    if ( result == overwriteButton ) {
                        //if its the overwrite button, overwrite
                        return FileExistsBehaviour.Overwrite;
                    }
                    //otherwise skip
                    return FileExistsBehaviour.Skip;
                }
            }
            else
            {
                //on Windows XP use the old message box
                MessageBoxResult answer = MessageBox.Show(string.Format("Do you want to overwrite the file {0} that already exists? Click yes to overwrite, no to append to the file or cancel to skip the file.",
                        filename),
                    "File overwrite prompt",
                    MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Question );

                // The message box cannot hide its No button, so No skips the file when canAppend
                // is false.
                switch (answer) {
                    case MessageBoxResult.None:
                    case MessageBoxResult.Cancel:
                        return FileExistsBehaviour.Skip;
                    case MessageBoxResult.Yes:
                        return FileExistsBehaviour.Overwrite;
                    case MessageBoxResult.No:
                        return canAppend ? FileExistsBehaviour.Append : FileExistsBehaviour.Skip;
                    default:
                        // MessageBoxButton.YesNoCancel yields only the results handled above, so
                        // this line is reached only for an unexpected value.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Prompts the split movie window with movies to be deflated
        /// </summary>
        /// <param name="canidates">Canidates to deflate</param>
        /// <returns>Mediafiles with its deflated values</returns>
        public List<MediaFileStructure> PromptDeflateCanidates(IEnumerable<GroupedString> canidates) {

            // The view model gets a copy of the candidates, so the caller's sequence is enumerated
            // once here.
            var vm = new SplitMovieViewModel {
                //set the files
                Files = new System.Collections.ObjectModel.ObservableCollection<GroupedString>(canidates)
            };
            //open the window and wait for the modal dialog to stop to return the deflated values
            Controller.Current.InitAndOpenRegisteredWindowKind(WindowKind.SplitMovieWindow, true, vm);
            // The window opens modally, so FinalizedValues is read only after it closes, whatever
            // the user did in it.
            return vm.FinalizedValues;
        }

        /// <summary>
        /// Prompts whether or not to generate screenshots for movies that does not have them yet
        /// </summary>
        /// <param name="candidates">Candidates to check</param>
        public bool PromptCreateScreenshots(IEnumerable<UpdateItemViewModel> candidates) {
            // The candidates are not inspected, and the dialog text is the same for any input.
            if (TaskDialog.OSSupportsTaskDialogs)
            {
                //On Windows Vista and higher use a task dialog
                using (TaskDialog dialog = new TaskDialog())
                {
                    //Create two buttons
                    TaskDialogButton yesButton = new TaskDialogButton("Create screenshots");
                    dialog.Buttons.Add(yesButton);
                    dialog.Buttons.Add(new TaskDialogButton(ButtonType.Cancel));

                    dialog.AllowDialogCancellation = true;
                    // Command-link style shows the custom button as a large link, and the stock
                    // Cancel button stays as a normal button.
                    dialog.ButtonStyle = TaskDialogButtonStyle.CommandLinks;
                    dialog.Content =
                        "Some of the files you are finishing do not have artwork yet. Would you like to have screenshots generated for them?";
                    dialog.MainInstruction = "Create screenshots?";
                    // Closing the dialog or pressing Cancel returns something other than
                    // yesButton, which means no screenshots.
                    TaskDialogButton result = dialog.ShowDialog();
                    if (result == yesButton) {
                        //if we should generate screenshots return true
                        return true;
                    }
                    return false;
                }
            }
            else
            {
                //create a message box
                MessageBoxResult result = MessageBox.Show(string.Format("Would you like to have screenshots generated for files without artwork?"),
                    "Generate screenshots?",
                    MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Question);

                // Both No and Cancel, as well as closing the box, count as declining.
                return result == MessageBoxResult.Yes;
            }
        }
    }
}
