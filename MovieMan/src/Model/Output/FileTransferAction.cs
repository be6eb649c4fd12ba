using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using log4net;
using MovieMan.View;

namespace MovieMan.Model.Output
{
    /// <summary>
    /// Represents an action which transfers input files to a new location.
    /// </summary>
    public class FileTransferAction : OutputActionBase
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private FileTransferManner mode;
        private bool adjustMediaFilePathAfterExecution;
        private bool overwriteWithoutPrompt;
        private string newFileName;
        private Dictionary<string, Func<object, string>> additionalSingleInputVariableDictionary;
        private Dictionary<string, Func<IEnumerable<object>, string>> additionalMulitInputVariableDictionary;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileTransferAction"/> class.
        /// </summary>
        public FileTransferAction()
        {
        }

        /// <summary>
        /// Gets or sets the mode of transfeer for the files.
        /// </summary>
        public FileTransferManner Mode
        {
            get
            {
                return this.mode;
            }

            set
            {
                this.mode = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the action must adjust the media file target path after a successfull execution.
        /// </summary>
        public bool AdjustMediaFilePathAfterExecution
        {
            get
            {
                return this.adjustMediaFilePathAfterExecution;
            }

            set
            {
                this.adjustMediaFilePathAfterExecution = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to overwrite a file without issueing a prompt.
        /// </summary>
        public bool OverwriteWithoutPrompt
        {
            get
            {
                return this.overwriteWithoutPrompt;
            }

            set
            {
                this.overwriteWithoutPrompt = value;
            }
        }

        /// <summary>
        /// Gets or sets the new name for the output file.
        /// </summary>
        public string NewFileName
        {
            get
            {
                return this.newFileName;
            }

            set
            {
                this.newFileName = value;
            }
        }

        /// <summary>
        /// Tells variable replacement that single inputs are media files.
        /// </summary>
        public override OutputContext Context
        {
            get { return OutputContext.MediaFileList; }
        }

        protected override Dictionary<string, Func<object, string>> AdditionalSingleInputVariableDictionary
        {
            get
            {
                return this.additionalSingleInputVariableDictionary;
            }

            set
            {
                this.additionalSingleInputVariableDictionary = value;
            }
        }

        protected override Dictionary<string, Func<IEnumerable<object>, string>> AdditionalMulitInputVariableDictionary
        {
            get
            {
                return this.additionalMulitInputVariableDictionary;
            }

            set
            {
                this.additionalMulitInputVariableDictionary = value;
            }
        }

        /// <summary>
        /// Both dictionaries are replaced with empty ones, so this action adds no variables beyond
        /// those of the base class.
        /// </summary>
        protected override void EnsureDictionariesInitialized()
        {
            this.AdditionalMulitInputVariableDictionary = new Dictionary<string, Func<IEnumerable<object>, string>>();
            this.AdditionalSingleInputVariableDictionary = new Dictionary<string, Func<object, string>>();
        }

        /// <summary>
        /// Nothing is done for the selection as a whole; each file is handled in
        /// ProcessSingleOverride.
        /// </summary>
        protected override bool ProcessGeneralOverride(IEnumerable<object> generalInput, string configuration)
        {
            return true;   
        }

        /// <summary>
        /// Transfers one media file. A missing source is recorded as an error but still returns
        /// true. A failed transfer returns false and leaves the file's path unchanged.
        /// </summary>
        protected override bool ProcessSingleOverride(object singleInput, string configuration)
        {
            // The cast is outside the try block, so an input that is not a media file throws
            // instead of being reported.
            MediaFile file = (MediaFile)singleInput;

            if (file.IsFileMissing)
            {
                Logger.WarnFormat("Skipped media file {{{0} / {1} in {2}}}; File does not exist.", file.FilmName, file.Type, file.File);
                this.Errors.Add(string.Format("Skipped media file {{{0} / {1} in {2}}}; File does not exist.", file.FilmName, file.Type, file.File));
                return true;
            }

            // The actual configuration is ignored in this class; a Delete needs no name.
            string configurationToUse = this.ReplaceSingleInputVariables(singleInput, this.NewFileName ?? string.Empty, this.Context);
            // Stays "/" for Delete and for failures that happen before a destination is built; it
            // only appears in the error text.
            string destinationFile = "/";

            try
            {
                switch (this.Mode)
                {
                    case FileTransferManner.Copy:
                        // For Copy, the expanded name is the full target file path.
                        destinationFile = configurationToUse;
                        // The prompt only appears when the target exists and silent overwrite is
                        // off. Declining skips this file without recording an error.
                        if (!File.Exists(destinationFile) || this.overwriteWithoutPrompt || UserPromtHelper.Current.PromptOverwriteFile(destinationFile, file.File, false) == FileExistsBehaviour.Overwrite)
                        {
                            this.EnsureDirectoryExists(Path.GetDirectoryName(configurationToUse));
                            // Overwrite is true because an existing target has already been
                            // accepted above.
                            File.Copy(file.File, configurationToUse, true);
                        }
                        else return true; // declined: nothing was transferred, so nothing is adjusted

                        break;
                    case FileTransferManner.Move:
                        // For Move, the expanded name is a target folder, and it is combined with
                        // the file's FileNameExtension.
                        destinationFile = Path.Combine(configurationToUse, file.FileNameExtension);
                        if (!File.Exists(destinationFile) || this.overwriteWithoutPrompt || UserPromtHelper.Current.PromptOverwriteFile(destinationFile, file.File, false) == FileExistsBehaviour.Overwrite)
                        {
                            // The folder is only created after the overwrite check has passed.
                            this.EnsureDirectoryExists(configurationToUse);
                            // File.Move throws when the target exists, so an accepted target is
                            // deleted first, unless it is the source itself (same path, or one
                            // differing only in case).
                            if (!string.Equals(Path.GetFullPath(destinationFile), Path.GetFullPath(file.File), StringComparison.OrdinalIgnoreCase)) File.Delete(destinationFile);
                            File.Move(file.File, destinationFile);
                        }
                        else return true;
 
                        break;
                    case FileTransferManner.Rename:
                        // A name without an extension takes the source's extension, e.g. "Alien"
                        // with a source ending in ".mkv" becomes "Alien.mkv". Any dot counts as an
                        // extension, so "Mr. Smith" is used as it is.
                        string newName = Path.HasExtension(configurationToUse) ? configurationToUse : Path.ChangeExtension(configurationToUse, file.FileExtension);
                        // The renamed file stays in its current folder, unless the name is an
                        // absolute path, which Path.Combine then uses alone; its folders are made
                        // as needed.
                        destinationFile = Path.Combine(file.FileFolderPath, newName);
                        if (!File.Exists(destinationFile) || this.overwriteWithoutPrompt || UserPromtHelper.Current.PromptOverwriteFile(destinationFile, file.File, false) == FileExistsBehaviour.Overwrite)
                        {
                            this.EnsureDirectoryExists(Path.GetDirectoryName(destinationFile));
                            if (!string.Equals(Path.GetFullPath(destinationFile), Path.GetFullPath(file.File), StringComparison.OrdinalIgnoreCase)) File.Delete(destinationFile);
                            File.Move(file.File, destinationFile);
                        }
                        else return true;

                        break;
                    case FileTransferManner.Delete:
                        File.Delete(file.File);
                        break;
                    default:
                        // Thrown inside the try block, so an unknown mode is reported like any
                        // failed transfer.
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("Could not transfer file {0} to {1}.", file.File, destinationFile), ex);
                this.Errors.Add(string.Format("Could not transfer file {0} to {1}:\n{2}", file.File, destinationFile, ex));
                return false;
            }
            
            // Delete drops the library entry by its Id; the other modes point the media file at
            // its new location.
            if (this.AdjustMediaFilePathAfterExecution)
            {
                if (this.Mode == FileTransferManner.Delete)
                {
                    this.OnRequestAdjustment(AdjustmentEventArgs.AdjustmentAction.RemoveEntry, file.Id.ToString(), null);
                }
                else
                {
                    file.File = destinationFile;
                }
            }

            return true;
        }

        /// <summary>
        /// Directory.CreateDirectory also creates missing parent folders. A null name, which
        /// GetDirectoryName returns for a root path, throws, and the callers catch that as a
        /// failed transfer.
        /// </summary>
        private void EnsureDirectoryExists(string directoryName)
        {
            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
        }
    }
}
