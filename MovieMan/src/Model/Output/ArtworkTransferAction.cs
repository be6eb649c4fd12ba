/*
 * Runs one file operation (copy, move, rename or delete) on each artwork file of an artwork list,
 * using the source path as input and a destination built from the NewFileName template. Mode and
 * the option flags are read fresh for every item, so they must be set before execution. A missing
 * source is noted and skipped, and an I/O failure is logged, added to Errors and returned as
 * false. On success the action can raise an adjustment request so the list drops the entry or
 * follows it to its new path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using log4net;
using MovieMan.View;

namespace MovieMan.Model.Output
{
    public class ArtworkTransferAction : OutputActionBase
    {
        /// <summary>
        /// Chooses the switch branch in ProcessSingleOverride; a value outside the four handled
        /// cases throws ArgumentOutOfRangeException, which the catch there turns into a reported
        /// failure.
        /// </summary>
        private FileTransferManner mFileTransferManner;
        /// <summary>
        /// When true, each successful operation ends with OnRequestAdjustment, either removing the
        /// artwork entry (Delete) or pointing it at nameOfFileAfterOperation.
        /// </summary>
        private bool mAdjustMediaFilePathAfterExecution;
        /// <summary>
        /// When true, an existing destination is replaced without calling UserPromtHelper, so batch
        /// runs never stop for a prompt.
        /// </summary>
        private bool mOverwriteWithoutPrompt;
        /// <summary>
        /// Its meaning depends on Mode: for Copy it is the full target file path, for Move a
        /// directory that receives the source's own file name, and for Rename a name resolved
        /// against the source's directory. Null is treated as an empty template.
        /// </summary>
        private string mNewFileName;

        /// <summary>
        /// Both dictionaries stay null until EnsureDictionariesInitialized replaces them with empty
        /// ones, so this action registers no template variables of its own.
        /// </summary>
        private Dictionary<string, Func<object, string>> mAdditionalSingleInputVariableDictionary;
        private Dictionary<string, Func<IEnumerable<object>, string>> mAdditionalMulitInputVariableDictionary;

        public ArtworkTransferAction()
        {
        }

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Properties

        public FileTransferManner Mode
        {
            get { return mFileTransferManner; }
            set { mFileTransferManner = value; }
        }

        public bool AdjustMediaFilePathAfterExecution
        {
            get { return mAdjustMediaFilePathAfterExecution; }
            set { mAdjustMediaFilePathAfterExecution = value; }
        }

        public bool OverwriteWithoutPrompt
        {
            get { return mOverwriteWithoutPrompt; }
            set { mOverwriteWithoutPrompt = value; }
        }

        public string NewFileName
        {
            get { return mNewFileName; }
            set { mNewFileName = value; }
        }

        #endregion

        #region overrides

        public override OutputContext Context
        {
            get { return OutputContext.ArtworkList; }
        }

        protected override Dictionary<string, Func<object, string>> AdditionalSingleInputVariableDictionary
        {
            get { return mAdditionalSingleInputVariableDictionary; }
            set { mAdditionalSingleInputVariableDictionary = value; }
        }

        protected override Dictionary<string, Func<IEnumerable<object>, string>> AdditionalMulitInputVariableDictionary
        {
            get { return mAdditionalMulitInputVariableDictionary; }
            set { mAdditionalMulitInputVariableDictionary = value; }
        }

        /// <summary>
        /// Creates fresh, empty dictionaries on every call, discarding anything previously stored
        /// in them.
        /// </summary>
        protected override void EnsureDictionariesInitialized()
        {
            AdditionalMulitInputVariableDictionary = new Dictionary<string, Func<IEnumerable<object>, string>>();
            AdditionalSingleInputVariableDictionary = new Dictionary<string, Func<object, string>>();
        }

        /// <summary>
        /// Nothing is done for the set as a whole; returning true lets processing go on to the
        /// individual items.
        /// </summary>
        protected override bool ProcessGeneralOverride(IEnumerable<object> generalInput, string configuration)
        {
            return true;
        }

        protected override bool ProcessSingleOverride(object singleInput, string configuration)
        {
            //artwork file not existing on disk might be caused by the user deleting that file - skip this item.
            var nameOfSourceFile = (string)singleInput;
            // A missing source counts as success and gets an "Info:" entry rather than an error,
            // so the remaining items are still processed.
            if (File.Exists(nameOfSourceFile) == false)
            {
                Logger.WarnFormat("Skipped artwork file {0}; File does not exist.", nameOfSourceFile);
                Errors.Add(string.Format("Info: Skipped artwork file {0}; File does not exist.", nameOfSourceFile));
                return true;
            }

            // NewFileName is a template; its variables are filled in from the source path. A Delete
            // needs no name.
            var destinationAfterReplacement = ReplaceSingleInputVariables(singleInput, NewFileName ?? string.Empty, Context);
            // Remains "/" for Delete, so the error message shows that placeholder as the target
            // when a deletion fails.
            string nameOfFileAfterOperation = "/";
            try
            {
                switch (Mode)
                {
                    case FileTransferManner.Copy:
                        nameOfFileAfterOperation = destinationAfterReplacement;
                        // On an overwrite, the copy passes true to File.Copy because the target is
                        // known to exist.
                        if (File.Exists(nameOfFileAfterOperation))
                        {
                            //destination file exists, check if we should override
                            if (OverwriteWithoutPrompt || UserPromtHelper.Current.PromptOverwriteFile(nameOfFileAfterOperation, nameOfSourceFile, false) == FileExistsBehaviour.Overwrite)
                            {
                                EnsureDirectoryExists(Path.GetDirectoryName(destinationAfterReplacement));
                                File.Copy(nameOfSourceFile, destinationAfterReplacement, true);
                            }
                            else return true; // declined: nothing was transferred, so nothing is adjusted
                        }
                        else
                        {
                            //no need to ask, destination file doesn't exist yet
                            EnsureDirectoryExists(Path.GetDirectoryName(destinationAfterReplacement));
                            File.Copy(nameOfSourceFile, destinationAfterReplacement, true);
                        }
                        break;
                    case FileTransferManner.Move:
                        // Example: template "D:\Art" and source "C:\x\poster.jpg" give
                        // "D:\Art\poster.jpg"; the directory is created if absent.
                        nameOfFileAfterOperation = Path.Combine(destinationAfterReplacement, Path.GetFileName(nameOfSourceFile));
                        if (File.Exists(nameOfFileAfterOperation))
                        {
                            //destination file exists, check if we should override
                            if (OverwriteWithoutPrompt || UserPromtHelper.Current.PromptOverwriteFile(nameOfFileAfterOperation, nameOfSourceFile, false) == FileExistsBehaviour.Overwrite)
                            {
                                EnsureDirectoryExists(destinationAfterReplacement);
                                // File.Move throws when the target exists, so the old file must be
                                // removed first once overwriting is agreed, unless it is the
                                // source itself (same path, or one differing only in case).
                                if (!string.Equals(Path.GetFullPath(nameOfFileAfterOperation), Path.GetFullPath(nameOfSourceFile), StringComparison.OrdinalIgnoreCase)) File.Delete(nameOfFileAfterOperation);
                                File.Move(nameOfSourceFile, nameOfFileAfterOperation);
                            }
                            else return true;
                        }
                        else
                        {
                            //no need to ask, destination file doesn't exist yet
                            EnsureDirectoryExists(destinationAfterReplacement);
                            File.Move(nameOfSourceFile, nameOfFileAfterOperation);
                        }
                        break;
                    // Rename creates no directories, so a template that names a missing subfolder
                    // makes File.Move throw and the item fail.
                    case FileTransferManner.Rename:
                        //path was split into separate vars for the rename case, reassemble them here
                        var completePath = Path.HasExtension(destinationAfterReplacement)
                                               ? destinationAfterReplacement
                                               : Path.ChangeExtension(destinationAfterReplacement, Path.GetExtension(nameOfSourceFile));
                        nameOfFileAfterOperation = Path.Combine(Path.GetDirectoryName(nameOfSourceFile), completePath);
                        if (File.Exists(nameOfFileAfterOperation))
                        {
                            //destination file exists, check if we should override
                            if (OverwriteWithoutPrompt || UserPromtHelper.Current.PromptOverwriteFile(nameOfFileAfterOperation, nameOfSourceFile, false) == FileExistsBehaviour.Overwrite)
                            {
                                // A case-only rename such as poster.jpg to Poster.jpg makes
                                // File.Exists report the source itself; the guard skips the
                                // deletion so the file is moved onto its new casing instead of
                                // being destroyed.
                                if (!string.Equals(Path.GetFullPath(nameOfFileAfterOperation), Path.GetFullPath(nameOfSourceFile), StringComparison.OrdinalIgnoreCase)) File.Delete(nameOfFileAfterOperation);
                                File.Move(nameOfSourceFile, nameOfFileAfterOperation);
                            }
                            else return true;
                        }
                        else
                        {
                            //no need to ask, destination file doesn't exist yet
                            File.Move(nameOfSourceFile, nameOfFileAfterOperation);
                        }
                        break;
                    case FileTransferManner.Delete:
                        // NewFileName is ignored here and no prompt is shown; the file is removed
                        // outright.
                        File.Delete(nameOfSourceFile);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception e)
            {
                // The full exception is written to both the log and Errors, and returning before
                // the adjustment step keeps the artwork list unchanged for a failed item.
                Logger.Error(string.Format("Could not transfer file {0} to {1}.", nameOfSourceFile, nameOfFileAfterOperation), e);
                Errors.Add(string.Format("Could not transfer file {0} to {1}:\n{2}", nameOfSourceFile, nameOfFileAfterOperation, e));
                return false;
            }

            //check if we need to adjust the path in the artwork list
            if (AdjustMediaFilePathAfterExecution)
            {
                // Deletion has no new location, so null is passed as the target path; every other
                // mode reports the final path computed in its branch.
                if (Mode == FileTransferManner.Delete)
                {
                    OnRequestAdjustment(AdjustmentEventArgs.AdjustmentAction.RemoveArtwork, nameOfSourceFile, null);
                }
                else
                {
                    OnRequestAdjustment(AdjustmentEventArgs.AdjustmentAction.AdjustArtworkPath, nameOfSourceFile, nameOfFileAfterOperation);
                }
            }
            return true;
        }

        /// <summary>
        /// Directory.CreateDirectory also creates any missing parent folders, so a deep target such
        /// as "D:\Art\2\B" needs only this single call.
        /// </summary>
        private void EnsureDirectoryExists(string directoryName)
        {
            if (Directory.Exists(directoryName) == false)
                Directory.CreateDirectory(directoryName);
        }

        #endregion
    }
}
