/*
 * A view model for one folder node in a tree of update entries. It holds the folder's full path,
 * its last path segment as the display name, a mixed child collection of nested folder nodes and
 * UpdateItem entries, and a season number entered in the UI. GetAllContainedItems flattens the
 * tree depth-first. SetSeasonCommand, created by InitShell from the constructor, writes
 * UiSetSeason into every UpdateItem below this node and recurses through nested folders. Children
 * of any other type are skipped by both walks.
 */
using FenraNix.Mvvm;
namespace MovieMan.ViewModel.Updater
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;

    using MovieMan.Model.Updater;

    public class MultiUpdatePathViewModel : ViewModelBase
    {
        #region Variablen

        private string                   name;
        private string                   fullPath;
        private ObservableCollection<object> items;
        private int ui_setSeason;
        /// <summary>
        /// Stays null until InitShell runs; SetSeason on a parent dereferences it on every nested
        /// folder.
        /// </summary>
        private InjectionCommand setSeasonCommand;

        #endregion

        #region Konstruktoren

        public MultiUpdatePathViewModel(string path)
        {
            this.FullPath = path;
            // For example, "C:\Shows\Season 2" gives the name "Season 2".
            this.Name     = Path.GetFileName(path);
            // Starts empty, so both tree walks find nothing until entries are added to this
            // collection.
            this.Items    = new ObservableCollection<object>();
            // Must run in the constructor so that SetSeasonCommand exists before any parent node
            // executes it.
            InitShell();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Ruft ab oder legt die Items fest.
        /// 
        /// The items.
        /// </summary>
        public ObservableCollection<object> Items
        {
            get
            {
                return this.items;
            }

            private set
            {
                this.items = value;
                this.OnPropertyChanged("Items");
            }
        }

        /// <summary>
        /// Ruft ab oder legt den Namen fest.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.name = value;
                this.OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Ruft ab oder legt den FullPath fest.
        /// </summary>
        public string FullPath
        {
            get
            {
                return this.fullPath;
            }

            set
            {
                this.fullPath = value;
                this.OnPropertyChanged("FullPath");
            }
        }
        
        /// <summary>
        /// Raises no PropertyChanged, unlike Name and FullPath; SetSeason reads it only when the
        /// command runs.
        /// </summary>
        public int UiSetSeason {
            get { return ui_setSeason; }
            set { ui_setSeason = value; }
        }

        public InjectionCommand SetSeasonCommand {
            get { return setSeasonCommand; }
            private set { setSeasonCommand = value; }
        }

        #endregion

        #region init

        public override void InitShell()
        {
            // The command parameter x is ignored; the season always comes from UiSetSeason.
            SetSeasonCommand = new InjectionCommand((x) => { SetSeason(); });
        }

        #endregion

        #region public-methoden

        /// <summary>
        /// Gibt alle enthaltenen UpdateItems als Liste zurück
        /// </summary>
        /// <returns></returns>
        public List<UpdateItem> GetAllContainedItems()
        {
            // Ergebnis
            var result = new List<UpdateItem>();

            // Alle Items durchgehen
            foreach (var item in this.Items)
            {
                // Nested results are inserted at the folder's position: a folder holding item A,
                // then subfolder [B, C], then D returns A, B, C, D.
                if (item is MultiUpdatePathViewModel)
                {
                    // Alle enthaltenen Items hinzufügen
                    result.AddRange(((MultiUpdatePathViewModel)item).GetAllContainedItems());
                }
                else if (item is UpdateItem)
                {
                    // Objects that are neither a folder node nor an UpdateItem are left out of the
                    // result.
                    result.Add((UpdateItem)item);
                }
            }

            // Ergebnis zurückgeben
            return result;
        }

        #endregion

        #region private_methoden

        /// <summary>
        /// Each nested folder's own UiSetSeason is overwritten with this node's value before its
        /// command recurses further.
        /// </summary>
        private void SetSeason() {
            foreach (object o in Items) {
                if (o is UpdateItem) {
                    ((UpdateItem)o).SeasonNumber = UiSetSeason;
                }
                else if (o is MultiUpdatePathViewModel) {
                    ((MultiUpdatePathViewModel) o).UiSetSeason = UiSetSeason;
                    ((MultiUpdatePathViewModel) o).SetSeasonCommand.Execute(UiSetSeason);
                }
            }
        }

        #endregion

    }

}
