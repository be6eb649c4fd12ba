/*
 * Exposes a multi-episode websearcher's series item and settings as bindable properties, with each
 * setter writing through to the searcher and then raising its own change notification. Adding a
 * folder fills the searcher's item list and rebuilds a folder tree over those items for display.
 * Removing a node from that tree also removes its items from the list. The commands are built in
 * InitShell and tied to property and count changes in DoLateCommandListeningInit.
 * OnPropertyChanged keeps SelectedSeries in step with the choice between the cached offline series
 * and the last online result.
 */
using FenraNix.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MovieMan.Extensions;
using MovieMan.Model.Updater;
using MovieMan.Model.Updater.Thetvdb;
using static MovieMan.Model.Updater.MultiEpisodeDataSuggestor;
using System.Windows;
using System.IO;

namespace MovieMan.ViewModel.Updater
{
    public class MultiSeriesWorkerViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Holds the item list and series item that most properties here read and write through; it
        /// is created once in the constructor and never replaced.
        /// </summary>
        private readonly MultiEpisodesSeriesWebsearcher websearcher;
        private string baseFolder;
        /// <summary>
        /// Top-level nodes of the displayed folder tree: MultiUpdatePathViewModel folders and
        /// UpdateItem files, rebuilt by InitHirarchicalData.
        /// </summary>
        private ObservableCollection<object> hierarchicalData;
        private ThetvdbCachedSeries offlineSeries;
        /// <summary>
        /// Last selection made in online mode, or any selection other than OfflineSeries; it is
        /// assigned only in OnPropertyChanged and restored when UseOnlineSeries turns true.
        /// </summary>
        private ThetvdbCachedSeries onlineSeries;

        private bool useOnlineSeries;

        #endregion

        #region Constructor

        public MultiSeriesWorkerViewModel()
        {
            this.websearcher = new MultiEpisodesSeriesWebsearcher();
            this.HierarchicalData = new ObservableCollection<object>();
            this.BaseFolder = string.Empty;
            // Re-raises the series item's notifications under this view model's property names, so
            // bindings to SeriesItemStatus and the others refresh when the searcher changes them
            // itself.
            this.websearcher.SeriesItem.PropertyChanged += (sender, args) => this.SeriesPropertyChanged(args.PropertyName);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The setter writes to the searcher's series item, and changes made inside the series item
        /// arrive through SeriesPropertyChanged instead.
        /// </summary>
        public string SeriesItemStatus
        {
            get { return this.websearcher.SeriesItem.Status; }

            set
            {
                this.websearcher.SeriesItem.Status = value;
                this.OnPropertyChanged("SeriesItemStatus");
            }
        }

        public string SeriesItemUiActionRequired
        {
            get { return this.websearcher.SeriesItem.UiActionRequired; }

            set
            {
                this.websearcher.SeriesItem.UiActionRequired = value;
                this.OnPropertyChanged("SeriesItemUiActionRequired");
            }
        }

        /// <summary>
        /// This is the searcher's own list rather than a copy of it, so the removals done by
        /// RemoveCommand change what the searcher works on.
        /// </summary>
        public ObservableCollection<UpdateItem> Items
        {
            get { return this.websearcher.SingleItems; }
        }

        public AdditionalParseInformation StructureInformation
        {
            get
            {
                return this.websearcher.AdditionalPathInformation;
            }

            set
            {
                this.websearcher.AdditionalPathInformation = value;
                this.OnPropertyChanged("StructureInformation");
            }
        }

        public bool Analyze
        {
            get
            {
                return this.websearcher.DoAnalyzeOnNewItems;
            }

            set
            {
                this.websearcher.DoAnalyzeOnNewItems = value;
                this.OnPropertyChanged("Analyze");
            }
        }

        public bool ApplyNumberSuggestions
        {
            get
            {
                return this.websearcher.ApplyNumberSuggestions;
            }

            set
            {
                this.websearcher.ApplyNumberSuggestions = value;
                this.OnPropertyChanged("ApplyNumberSuggestions");
            }
        }

        public string SeriesName
        {
            get
            {
                return this.websearcher.SeriesItem.UserSeriesSearchName;
            }

            set
            {
                this.websearcher.SeriesItem.UserSeriesSearchName = value;
                this.OnPropertyChanged("SeriesName");
            }
        }

        public string SeriesItemError
        {
            get
            {
                return this.websearcher.SeriesItem.Error;
            }

            set
            {
                this.websearcher.SeriesItem.Error = value;
                this.OnPropertyChanged("SeriesItemError");
            }
        }

        /// <summary>
        /// Setting this passes through the OnPropertyChanged override, which may store the value as
        /// the online result.
        /// </summary>
        public ThetvdbCachedSeries SelectedSeries
        {
            get
            {
                return this.websearcher.SeriesItem.SelectedSeries;
            }

            set
            {
                this.websearcher.SeriesItem.SelectedSeries = value;
                this.OnPropertyChanged("SelectedSeries");
            }
        }

        public ObservableCollection<SeriesWebsearchResult> SeriesResults
        {
            get
            {
                return this.websearcher.SeriesItem.SeriesWebsearchResults;
            }

            set
            {
                this.websearcher.SeriesItem.SeriesWebsearchResults = value;
                this.OnPropertyChanged("SeriesResults");
            }
        }

        public ObservableCollection<object> HierarchicalData
        {
            get
            {
                return this.hierarchicalData;
            }

            set
            {
                this.hierarchicalData = value;
                this.OnPropertyChanged("HierarchicalData");
            }
        }

        public string BaseFolder
        {
            get
            {
                return this.baseFolder;
            }

            set
            {
                this.baseFolder = value;
                this.OnPropertyChanged("BaseFolder");
            }
        }

        public ThetvdbCachedSeries OfflineSeries
        {
            get
            {
                return this.offlineSeries;
            }

            set
            {
                this.offlineSeries = value;
                this.OnPropertyChanged("OfflineSeries");
            }
        }

        /// <summary>
        /// This is read from the shared cache provider on every get, and nothing here raises a
        /// change notification for it.
        /// </summary>
        public List<ThetvdbCachedSeries> CachedSeries
        {
            get
            {
                return ThetvdbSeriesCacheInfoProvider.Current.CachedSeries;
            }
        }

        /// <summary>
        /// The new value takes effect through OnPropertyChanged, which swaps SelectedSeries between
        /// the online result and OfflineSeries.
        /// </summary>
        public bool UseOnlineSeries
        {
            get
            {
                return this.useOnlineSeries;
            }

            set
            {
                this.useOnlineSeries = value;
                this.OnPropertyChanged("UseOnlineSeries");
            }
        }

        #region Commandproperties

        /// <summary>
        /// These commands are all assigned in InitShell and stay null until it runs.
        /// </summary>
        public InjectionCommand SetAdditionalStructureInformationCommand { get; private set; }

        public InjectionCommand AddFolderRecursiveCommand { get; private set; }

        public InjectionCommand StartWebsearchCommand { get; private set; }

        public InjectionCommand SetUseOnlineSeriesCommand { get; private set; }

        public InjectionCommand ApplyProcessCommand { get; private set; }

        public InjectionCommand RemoveCommand { get; private set; }

        #endregion

        #endregion

        #region Methods

        public override void InitShell()
        {
            this.SetAdditionalStructureInformationCommand = new InjectionCommand(param =>
            {
                if (param is AdditionalParseInformation)
                {
                    this.StructureInformation = (AdditionalParseInformation)param;
                }
            });

            this.AddFolderRecursiveCommand = new InjectionCommand(param =>
            {
                // Clearing first means each added folder replaces the earlier items instead of
                // adding to them.
                this.websearcher.SingleItems.Clear();
                this.websearcher.AddDirectory((string)param);
                this.InitHirarchicalData();
            },                                                    param =>
            {
                // Before answering, each can-execute check calls CheckLateCommandListeningInit
                // from the base class, which relates to the listeners registered in
                // DoLateCommandListeningInit.
                this.CheckLateCommandListeningInit();
                // The parameter must be a string; a null path makes Directory.Exists return false,
                // which disables the command.
                return Directory.Exists((string)param);
            });
            this.StartWebsearchCommand = new InjectionCommand(param => this.websearcher.StartWork(),
                                                              param =>
                                                              {
                                                                  this.CheckLateCommandListeningInit();
                                                                  return this.Items.Count > 0;
                                                              });
            // The parameter is a string such as "True" or "False"; bool.Parse throws on any other
            // text.
            this.SetUseOnlineSeriesCommand = new InjectionCommand(param => this.UseOnlineSeries = bool.Parse((string)param));
            this.ApplyProcessCommand = new InjectionCommand(param => this.websearcher.InvokeCompleted(),
                                                            param =>
                                                            {
                                                                this.CheckLateCommandListeningInit();
                                                                // The command needs both at least one item and a
                                                                // chosen series, and it is re-evaluated when either
                                                                // of those changes.
                                                                return this.websearcher.SingleItems.Count > 0 && this.websearcher.SeriesItem.SelectedSeries != null;
                                                            });
            this.RemoveCommand = new InjectionCommand(param =>
            {
                if (param != null)
                {
                    this.HierarchicalRemove(param);
                }
            });
        }

        protected override void DoLateCommandListeningInit()
        {
            // Can-execute is re-evaluated when BaseFolder, the item count or the series item's
            // SelectedSeries changes, with the UI dispatcher passed along for that.
            this.AddFolderRecursiveCommand.ListenOn(this, x => x.BaseFolder, Controller.Current.UiDispatcher);
            this.StartWebsearchCommand.ListenOn(this.websearcher.SingleItems, x => x.Count, Controller.Current.UiDispatcher);
            this.ApplyProcessCommand.ListenOn(this.websearcher.SingleItems, x => x.Count, Controller.Current.UiDispatcher);
            this.ApplyProcessCommand.ListenOn(this.websearcher.SeriesItem, x => x.SelectedSeries, Controller.Current.UiDispatcher);
        }

        /// <summary>
        /// Trace: with UseOnlineSeries false, setting OfflineSeries to A sets SelectedSeries to A.
        /// The nested call sees that SelectedSeries equals OfflineSeries, so it leaves onlineSeries
        /// alone. Setting UseOnlineSeries to true then selects onlineSeries again. Nested
        /// notifications are raised before the outer base call, so SelectedSeries is announced
        /// before UseOnlineSeries.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            if (propertyName == "UseOnlineSeries")
            {
                // Switching to online restores the last online result, which raises SelectedSeries
                // and lets ApplyProcessCommand re-evaluate.
                this.SelectedSeries = this.UseOnlineSeries ? this.onlineSeries : this.OfflineSeries;
            }
            else if (propertyName == "SelectedSeries" && (this.UseOnlineSeries || this.SelectedSeries != this.OfflineSeries))
            {
                // Any selection that is not the cached choice is the online result, kept for
                // switching back to online mode.
                this.onlineSeries = this.SelectedSeries;
            }
            else if (propertyName == "OfflineSeries" && !this.UseOnlineSeries)
            {
                // While in offline mode, a new cached choice becomes the selection at once.
                this.SelectedSeries = this.OfflineSeries;
            }

            base.OnPropertyChanged(propertyName);
        }

        private void HierarchicalRemove(object item)
        {
            // The search starts at the top-level nodes and recurses through the folder nodes.
            this.HierarchicalRemove(item, this.HierarchicalData);
        }

        /// <summary>
        /// Removes the first node equal to item anywhere in the tree. Each branch breaks right
        /// after modifying nodes, since continuing the foreach over a changed
        /// ObservableCollection would throw.
        /// </summary>
        private void HierarchicalRemove(object item, ObservableCollection<object> nodes)
        {
            foreach (var child in nodes)
            {
                if (child is MultiUpdatePathViewModel)
                {
                    // Both this comparison and the one for files compare references, because both
                    // operands are typed as object. A recursive removal changes a child's
                    // collection, not nodes, so this loop can go on.
                    if (child != item)
                    {
                        this.HierarchicalRemove(item, (child as MultiUpdatePathViewModel).Items);
                    }
                    else
                    {
                        // Before the folder node is dropped, every item inside it leaves Items, so
                        // the list and the tree keep the same files.
                        var items = (child as MultiUpdatePathViewModel).GetAllContainedItems();
                        foreach (UpdateItem updateItem in items)
                        {
                            this.Items.Remove(updateItem);
                        }

                        nodes.Remove(child);
                        break;
                    }
                }
                else if (child is UpdateItem && item == child)
                {
                    this.Items.Remove((UpdateItem)child);
                    nodes.Remove(child);
                    break;
                }
            }
        }

        /// <summary>
        /// Initializes HirarchicalData.
        /// </summary>
        private void InitHirarchicalData()
        {
            // When there are no items, the tree is emptied, and the early return keeps First()
            // from running on an empty list.
            if (this.websearcher.SingleItems.Count == 0)
            {
                this.HierarchicalData.Clear();
                return;
            }

            // Walks up from the first item's folder until it contains every item's folder.
            // Example: C:\TV\Show\S01 and C:\TV\Show\S02 give C:\TV\Show. The separator is compared
            // too, so C:\TV\Show does not count as containing C:\TV\Show2.
            var parent = this.websearcher.SingleItems.First().Data.FileFolderPath;
            while (this.websearcher.SingleItems.Any(x => !FileSystemHelper.Helper.IsInFolder(x.Data.FileFolderPath, parent)))
            {
                parent = Directory.GetParent(parent).FullName;
            }

            // The common folder only serves as a container: its children become the top-level
            // nodes, so it is not shown itself.
            var root = new MultiUpdatePathViewModel(parent);
            this.AddChildren(root, this.websearcher.SingleItems);
            this.HierarchicalData.Clear();
            foreach (object item in root.Items)
            {
                this.HierarchicalData.Add(item);
            }
        }

        private void AddChildren(MultiUpdatePathViewModel parent, IEnumerable<UpdateItem> items)
        {
            // A folder that is missing on disk yields an empty node.
            if (!Directory.Exists(parent.FullPath))
            {
                return;
            }

            // Every subfolder becomes a node, even one with no items, so the tree follows the disk
            // layout. Each subtree is filled before it is attached.
            foreach (var directory in Directory.GetDirectories(parent.FullPath))
            {
                MultiUpdatePathViewModel dir = new MultiUpdatePathViewModel(directory);
                this.AddChildren(dir, items);
                parent.Items.Add(dir);
            }

            foreach (var file in Directory.GetFiles(parent.FullPath))
            {
                // A file becomes a node only when an item's Data.File equals the returned path
                // exactly; string equality here is ordinal and case-sensitive, and files with no
                // matching item are skipped.
                UpdateItem item = items.FirstOrDefault(x => x.Data.File == file);
                if (item != null)
                {
                    parent.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Maps the series item's property names to this view model's, for example "Status" to
        /// "SeriesItemStatus"; names it does not know are dropped.
        /// </summary>
        private void SeriesPropertyChanged(string propertyName)
        {
            string property = string.Empty;
            switch (propertyName)
            {
                case "Status":
                    property = "SeriesItemStatus";
                    break;
                case "UiActionRequired":
                    property = "SeriesItemUiActionRequired";
                    break;
                // Raising SelectedSeries here also lets OnPropertyChanged keep an online result
                // from the search.
                case "SelectedSeries":
                    property = "SelectedSeries";
                    break;
                case "Error":
                    property = "SeriesItemError";
                    break;
                default:
                    break;
            }

            // An empty string here means the name was not mapped, so no notification is raised.
            if (!string.IsNullOrEmpty(property))
            {
                this.OnPropertyChanged(property);
            }
        }

        #endregion
    }
}
