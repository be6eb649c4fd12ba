/*
 * Extends the shared media-file view model with what the edit window needs: zoom flags for the
 * cover and fanart previews, a pass-through to the entry's extra files, and one InjectionCommand
 * per user action. InitShell builds every command and wires each to a private handler. Move and
 * Delete report themselves unavailable while IsFileMissing is true. The image handlers keep the
 * favourite cover and fanart indexes pointing at the same picture as the path lists change. Move
 * and Delete prompt first, then run the file operation on a BackgroundWorker and apply results
 * only when no exception was caught.
 */
using FenraNix.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using Microsoft.VisualBasic.FileIO;
using log4net;
using MovieMan.Model;
using MovieMan.View;
using Ookii.Dialogs.Wpf;

namespace MovieMan.ViewModel
{
    public class MediaFileEditingViewModel : MediaFileViewModel
    {
        /// <summary>
        /// Zoom state for the cover and fanart previews, flipped by the toggle commands and
        /// published through the properties below.
        /// </summary>
        bool isCoverZoomed;
        bool isFanartZoomed;

        /// <summary>
        /// Per-type log4net logger; only VisitLink writes to it.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Properties
        public bool IsCoverZoomed
        {
            get { return isCoverZoomed; }
            set
            {
                isCoverZoomed = value;
                OnPropertyChanged("IsCoverZoomed");
            }
        }

        public bool IsFanartZoomed
        {
            get { return isFanartZoomed; }
            set
            {
                isFanartZoomed = value;
                OnPropertyChanged("IsFanartZoomed");
            }
        }
        /// <summary>
        /// Reads and writes straight through to the wrapped MediaFile; Delete and Move treat a
        /// non-empty list as an entry split over several files.
        /// </summary>
        public List<string> AdditionalFiles
        {
            get { return Inner.AdditionalFiles; }
            set
            {
                Inner.AdditionalFiles = value;
                OnPropertyChanged("AdditionalFiles");
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// All commands are assigned in InitShell, so they stay null until it has run.
        /// </summary>
        public InjectionCommand BrowseFileCommand { get; private set; }

        public InjectionCommand VisitLinkCommand { get; private set; }

        public InjectionCommand SetDefaultCoverCommand { get; private set; }

        public InjectionCommand SetDefaultFanartCommand { get; private set; }

        public InjectionCommand AddCoverCommand { get; private set; }

        public InjectionCommand AddFanartCommand { get; private set; }

        public InjectionCommand RemoveCoverCommand { get; private set; }

        public InjectionCommand RemoveFanartCommand { get; private set; }

        public InjectionCommand ToggleCoverZoomCommand { get; private set; }

        public InjectionCommand ToggleFanartZoomCommand { get; private set; }

        public InjectionCommand EditSeriesCommand { get; private set; }

        public InjectionCommand ShowRatingAssistantCommand { get; private set; }

        public InjectionCommand MoveCommand { get; private set; }

        public InjectionCommand DeleteFileCommand { get; private set; }
        #endregion
        #region Ctor
        /// <summary>
        /// Commands are not created here; they are built in InitShell.
        /// </summary>
        public MediaFileEditingViewModel(MediaFile source)
            : base(source)
        { }
        #endregion

        #region Logic
        public override void InitShell()
        {
            base.InitShell();

            BrowseFileCommand = new InjectionCommand(BrowseMediaFile);

            VisitLinkCommand = new InjectionCommand(VisitLink);

            SetDefaultCoverCommand = new InjectionCommand(param => SetDefaultImage(param, true));

            SetDefaultFanartCommand = new InjectionCommand(param => SetDefaultImage(param, false));

            AddCoverCommand = new InjectionCommand(param => AddImage(true));

            AddFanartCommand = new InjectionCommand(param => AddImage(false));

            RemoveCoverCommand = new InjectionCommand(param => RemoveImage(param, true));

            RemoveFanartCommand = new InjectionCommand(param => RemoveImage(param, false));

            ToggleCoverZoomCommand = new InjectionCommand(param => IsCoverZoomed = !IsCoverZoomed);

            ToggleFanartZoomCommand = new InjectionCommand(param => IsFanartZoomed = !IsFanartZoomed);

            // Delegates to the series view model's own edit command and can run only while the
            // entry belongs to a series.
            EditSeriesCommand = new InjectionCommand(param => Series.EditSeriesCommand.Execute(null),
                param => Inner.Series != null);

            ShowRatingAssistantCommand = new InjectionCommand(param => ShowRatingAssistant());

            // Can-execute calls the base hook CheckLateCommandListeningInit before reading
            // IsFileMissing, so a missing file disables moving; DeleteFileCommand below does the
            // same.
            MoveCommand = new InjectionCommand(param => Move(), param =>
            {
                CheckLateCommandListeningInit();
                return !IsFileMissing;
            });

            DeleteFileCommand = new InjectionCommand(param => Delete(), param =>
            {
                CheckLateCommandListeningInit();
                return !IsFileMissing;
            });
        }

        protected override void DoLateCommandListeningInit()
        {
            // Base listeners are registered before the two added here.
            base.DoLateCommandListeningInit();

            // MoveCommand and DeleteFileCommand re-evaluate whether they can run whenever
            // IsFileMissing changes, raised through the UI dispatcher.
            MoveCommand.ListenOn(this, x => x.IsFileMissing, Controller.Current.UiDispatcher);
            DeleteFileCommand.ListenOn(this, x => x.IsFileMissing, Controller.Current.UiDispatcher);
        }

        private void Delete()
        {
            // Answering yes to this warning cancels the delete; answering no, or having no extra
            // files, goes on to the confirmation prompt.
            if (AdditionalFiles.Count > 0
                && UserPromtHelper.Current.PromptQuestion(
                    "Unsupported feature warning",
                    "This entry has multiple movie components. Deleting and moving it may fail partly or mess your order up. We recommend to do those actions manually. Do you wish to cancel the operation?")
                )
                return;

            if (UserPromtHelper.Current.PromptQuestion("Delete?",
                "Are you sure to delete the movie from your filesystem? This can not be undone. The movie will then be removed from the index."))
            {
                // Run async
                BackgroundWorker worker = new BackgroundWorker();
                // Work itself
                worker.DoWork += (s, a) =>
                {
                    try
                    {
                        // With UICancelOption.ThrowException, cancelling the shell dialog raises
                        // an exception, which lands in Result like any other failure, so the entry
                        // stays in the index.
                        FileSystem.DeleteFile(File, UIOption.AllDialogs, RecycleOption.SendToRecycleBin, UICancelOption.ThrowException);
                    }
                    catch (Exception e)
                    {
                        // Storing the exception instead of rethrowing means RunWorkerCompleted
                        // sees it in Result rather than in Error.
                        a.Result = e;
                    }
                };
                // Callback
                worker.RunWorkerCompleted += (s, a) =>
                {
                    // Not null if error has occured
                    if (a.Result == null)
                    {
                        // Only a deletion that finished without an exception removes the entry
                        // from the index.
                        RemoveCommand.Execute(null);
                    }
                };

                // Close window
                Controller.Current.CloseTopLevelWindowCommand.Execute(null);
                // Do it!
                worker.RunWorkerAsync();
            }
        }

        private void Move()
        {
            // Same multi-part warning as Delete; answering yes cancels the move.
            if (AdditionalFiles.Count > 0
                && UserPromtHelper.Current.PromptQuestion(
                    "Unsupported feature warning",
                    "This entry has multiple movie components. Deleting and moving it may fail partly or mess your order up. We recommend to do those actions manually. Do you wish to cancel the operation?")
                )
                return;

            // The first filter offers files with the entry's own extension, e.g. *.mkv when
            // FileExtension is mkv.
            Dictionary<string, string> filter = new Dictionary<string, string>
            {
                {"Movie files", "*." + FileExtension},
                {"All files", "*.*"}
            };

            string file;
            if (UserPromtHelper.Current.PromptFileSave(out file, "Select a new location and / or name", filter))
            {
                // Run in backg
                BackgroundWorker worker = new BackgroundWorker();
                // Work itself
                worker.DoWork += (s, a) =>
                {
                    // Try moving
                    try
                    {
                        // The path captured from the save dialog is used unchanged as the target.
                        FileSystem.MoveFile(File, file, UIOption.AllDialogs, UICancelOption.ThrowException);
                    }
                    catch (Exception e)
                    {
                        // On a cancel or failure the exception is kept in Result, so the
                        // completion handler leaves File as it was.
                        a.Result = e;
                    }
                };
                // Callback
                worker.RunWorkerCompleted += (s, a) =>
                {
                    // Not null if error has occured
                    if (a.Result == null)
                    {
                        // RunWorkerCompleted runs on the thread that started the worker. Here that
                        // is the UI thread, so File can be set directly. The snapshot takes the new
                        // path too, so a Cancel of the editor keeps the move.
                        File = file;
                        revertChangesClone.File = file;
                    }
                };
                worker.RunWorkerAsync();
            }
        }

        private void ShowRatingAssistant()
        {
            // DescribingName is handed over so the assistant can show which entry is being rated.
            RatingAssistantViewModel vm = new RatingAssistantViewModel() { ItemName = DescribingName };

            if (
                Controller.Current.InitAndOpenRegisteredWindowKind(WindowKind.RatingAssistantWindow, true, vm)
                )
            {
                // The score is applied only when the window call returns true, rounded to one
                // decimal, e.g. 7.46 becomes 7.5.
                UserRating = Math.Round(vm.FinalScore, 1);
            }
        }

        private void BrowseMediaFile(object param)
        {
            List<string> files;
            Dictionary<string, string> filter = new Dictionary<string, string>
            {
                {"All files", "*.*"}
            };

            if (UserPromtHelper.Current.PromptOpenFile(out files, false, "Select the location of the media file.", filter))
            {
                // Only the first returned path is used, replacing the entry's File without
                // checking the file's type.
                File = files[0];
            }
        }

        private void VisitLink(object param)
        {
            // The command parameter must be the link text.
            string link = (string)param;

            try
            {
                // UseShellExecute lets the system open the link with its default handler.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(link) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                // Start failures are logged, not rethrown.
                Logger.Error("Shellexecute failed", e);
            }
        }

        /// <summary>
        /// Looks the path up in the matching list and stores its index as the favourite; a path not
        /// in the list leaves the favourite as it was.
        /// </summary>
        private void SetDefaultImage(object imagePath, bool isCover)
        {
            int index;
            if (isCover)
            {
                index = CoverPaths.IndexOf((string)imagePath);

                if (index != -1)
                {
                    FavouriteCover = index;
                }
            }
            else
            {
                index = FanartPaths.IndexOf((string)imagePath);

                if (index != -1)
                {
                    FavouriteFanart = index;
                }
            }
        }

        /// <summary>
        /// Removes the given image.
        /// </summary>
        /// <param name="imagePath">The image.</param>
        /// <param name="isCover">if set to <c>true</c> it is a cover, else a fanart.</param>
        private void RemoveImage(object imagePath, bool isCover)
        {
            if (isCover)
            {
                // The index is taken before removal so the favourite can be shifted. Example: with
                // paths a, b, c and favourite 2 (c), removing a gives index 0 < 2, so the
                // favourite becomes 1 and still points at c; removing c instead leaves favourite 2
                // >= new count 2, so it also becomes 1.
                int index = CoverPaths.IndexOf((string)imagePath);
                CoverPaths.Remove((string)imagePath);

                // The favourite moves down with the images after a removed one, or off the end.
                if ((index != -1 && index < FavouriteCover) || FavouriteCover >= CoverPaths.Count)
                {
                    FavouriteCover--;

                    OnPropertyChanged("FavouriteCover");
                }

                OnPropertyChanged("CoverPaths");
            }
            else
            {
                // Same index adjustment as for covers, applied to the fanart list and
                // FavouriteFanart.
                int index = FanartPaths.IndexOf((string)imagePath);
                FanartPaths.Remove((string)imagePath);

                // Reset default fanart if necessary.
                if ((index != -1 && index < FavouriteFanart) || FavouriteFanart >= FanartPaths.Count)
                {
                    FavouriteFanart--;

                    OnPropertyChanged("FavouriteFanart");
                }

                OnPropertyChanged("FanartPaths");
            }
        }

        private void AddImage(bool isCover)
        {
            List<string> sourcePaths;
            // Filter list for the picker: common image types first, then any file.
            Dictionary<string, string> supportedExtensions = new Dictionary<string, string>
            {
                {"Images", "*.jpg;*.jpeg;*.png;*.bmp" },
                {"All files", "*.*" }
            };

            if (UserPromtHelper.Current.PromptOpenFile(out sourcePaths, false, "Select an image.", supportedExtensions))
            {
                if (isCover)
                {
                    // Only the first chosen file is appended; adding at the end leaves the
                    // favourite index valid.
                    CoverPaths.Add(sourcePaths.First());

                    // The list is changed in place, so the change notification is raised by hand.
                    OnPropertyChanged("CoverPaths");
                }
                else
                {
                    FanartPaths.Add(sourcePaths.First());

                    OnPropertyChanged("FanartPaths");
                }
            }
        }

        #endregion
    }
}
