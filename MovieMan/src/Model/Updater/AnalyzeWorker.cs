using System;
using System.ComponentModel;
using System.Reflection;
using log4net;
using MovieMan.Updater.Analyze;

namespace MovieMan.Model.Updater
{
    /// <summary>
    /// The analysis step: reads an item's file with the MediaInfo library (through
    /// AnalyzeConverter) into its technical fields, one item per run in the background, and then
    /// raises QueryNextItem.
    /// </summary>
    public class AnalyzeWorker : IUpdateWorker
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly BackgroundWorker worker;

        public AnalyzeWorker()
        {
            worker = new BackgroundWorker();
            worker.DoWork += (sender, args) => DoWork(args);
            worker.RunWorkerCompleted += (sender, args) => OnQueryNextItem(args);
        }

        public event EventHandler<QueryNextItemEventArgs> QueryNextItem;

        public bool Busy
        {
            get { return worker.IsBusy; }
        }

        public UpdateAction ValidAction
        {
            get { return UpdateAction.Analyze; }
        }

        public ISuggestions GetWebsearchSuggestions(UpdateItem item)
        {
            return null;
        }

        public void BeginItemStepProcessing(UpdateItem item)
        {
            worker.RunWorkerAsync(item);
        }

        public bool AcceptsItem(UpdateItem item)
        {
            return item.IsAnalyzeEnabled && !item.IsAnalyzeDone;
        }

        /// <summary>
        /// A file that cannot be analysed (unreadable, or no MediaInfo library) would fail the
        /// same way again, so the step still counts as done; AnalyzeStatus Failed and Error tell
        /// the user.
        /// </summary>
        private void DoWork(DoWorkEventArgs args)
        {
            UpdateItem item = (UpdateItem)args.Argument;
            item.IsBusy = true;
            item.Status = "Analyzing";
            item.AnalyzeStatus = AnalyzeState.Analyzing;

            try
            {
                new AnalyzeConverter(item.Data).Convert();
                item.AnalyzeStatus = AnalyzeState.Finished;
            }
            catch (Exception ex)
            {
                item.Error = "Analyze error: " + ex.Message;
                item.AnalyzeStatus = AnalyzeState.Failed;
                Logger.Error("Analyze error: ", ex);
            }

            item.IsAnalyzeDone = true;
            item.IsBusy = false;
            args.Result = item;
        }

        protected virtual void OnQueryNextItem(RunWorkerCompletedEventArgs args)
        {
            if (QueryNextItem != null)
            {
                QueryNextItem(this, new QueryNextItemEventArgs((UpdateItem)args.Result));
            }
        }
    }
}
