#region

using System.Collections.ObjectModel;

#endregion

namespace MovieMan.Model.Output
{
    /// <summary>
    /// Built-in example scripts created once per application domain.
    /// </summary>
    public static class OutputScripts
    {
        #region Fields

        public static readonly OutputScript[] DefaultScripts;

        #endregion

        #region Constructors

        static OutputScripts()
        {
            // Renames in place to the film name and updates the stored media file path so later
            // steps see the new name.
            RenameMovies = new OutputScript
            {
                MediaFileContainer = new OutputContainer
                {
                    SingleOutputs = new ObservableCollection<OutputActionBase>
                    {
                        new FileTransferAction
                        {
                            Mode = FileTransferManner.Rename,
                            AdjustMediaFilePathAfterExecution = true,
                            NewFileName = "$filmName",
                            OverwriteWithoutPrompt = false
                        }
                    }
                },
                Name = "Rename movies"
            };
            ExportIntoRootDirectory = new OutputScript
            {
                MediaFileContainer = new OutputContainer
                {
                    SingleOutputs = new ObservableCollection<OutputActionBase>
                    {
                        new FileTransferAction
                        {
                            // Copies without touching the stored path, so the library keeps
                            // pointing at the original file.
                            Mode = FileTransferManner.Copy,
                            AdjustMediaFilePathAfterExecution = false,
                            NewFileName = "$rootdir\\$fileNameExtension",
                            OverwriteWithoutPrompt = false
                        }
                    }
                },
                Name = "Export to directory"
            };
            // Renames each episode to a path in a type/series/season folder tree under the root
            // directory and updates the stored path.
            RenameSeries = new OutputScript
            {
                Name = "RenameSeries",
                MediaFileContainer = new OutputContainer
                {
                    SingleOutputs = new ObservableCollection<OutputActionBase>
                    {
                        new FileTransferAction
                        {
                            // With OverwriteWithoutPrompt false, an existing file at the target
                            // path leads to a prompt instead of being overwritten.
                            AdjustMediaFilePathAfterExecution = true,
                            Mode = FileTransferManner.Rename,
                            OverwriteWithoutPrompt = false,
                            NewFileName = "$rootdir\\$type\\$seriesName\\Season $season\\$seriesName S$seasonE$episode - $filmName"
                        }
                    }
                }
            };

            // Order here sets the order the scripts appear in after AddDefaultScripts; these are
            // the same instances exposed by the properties below.
            DefaultScripts = new[]
            {
                ExportIntoRootDirectory,
                RenameMovies,
                RenameSeries
            };
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets the example movie renaming output script.
        /// </summary>
        /// <value>
        ///     The example movie renaming output script.
        /// </value>
        public static OutputScript RenameMovies { get; private set; }

        /// <summary>
        ///     Gets the example mass copy output script.
        /// </summary>
        /// <value>
        ///     The example mass copy output script.
        /// </value>
        public static OutputScript ExportIntoRootDirectory { get; private set; }

        /// <summary>
        ///     Gets the example series renaming output script.
        /// </summary>
        /// <value>
        ///     The example series renaming output script.
        /// </value>
        public static OutputScript RenameSeries { get; private set; }

        #endregion
    }
}
