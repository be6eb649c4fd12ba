/*
 * Wraps one node of a tree of filter rules: a FilterContainer that holds child containers and
 * single criteria, joined by IsLogicalAnd. Setting Inner builds parented wrapper collections over
 * the model's two lists, passing this as the parent, and a child's RemoveCommand uses its Parent
 * to remove its own model from that parent's lists. The add commands change the model lists
 * directly and create no view models themselves. A root container has no Parent and so cannot
 * remove itself.
 */
using FenraNix.Mvvm;
namespace MovieMan.ViewModel
{
    using FenraNix.Collections;

    using MovieMan.Model;
    using MovieMan.Model.Playlists;
    using MovieMan.Model.Playlists.SmartPlaylist;
    using MovieMan.ViewModel.Factories;

    public class FilterContainerViewModel : ViewModelBase, IParented<FilterContainerViewModel>, IWrapper<FilterContainer>
    {
        /// <summary>
        /// Both factories hold no state, so one static instance of each serves every container view
        /// model.
        /// </summary>
        private static readonly FilterContainerViewModelFactory ContainerFactory = new FilterContainerViewModelFactory();

        private static readonly SingleCriterionFilterViewModelFactory CriterionFactory = new SingleCriterionFilterViewModelFactory();

        private FilterContainer inner;

        public FilterContainerViewModel(FilterContainer inner)
        {
            Inner = inner;
            // InitShell is called here, so the commands exist as soon as the object is built.
            InitShell();
        }

        public InjectionCommand RemoveCommand { get; private set; }

        public InjectionCommand AddContainerCommand { get; private set; }

        public InjectionCommand AddCriteriaCommand { get; private set; }

        public bool IsLogicalAnd
        {
            get
            {
                return Inner.IsLogicalAnd;
            }
            set
            {
                Inner.IsLogicalAnd = value;
                OnPropertyChanged("IsLogicalAnd");
            }
        }

        public ParentedObservableWrapperCollection<FilterContainerViewModel, FilterContainer, FilterContainerViewModel> Containers { get; private set; }

        public ParentedObservableWrapperCollection<SingleCriterionFilterViewModel, SingleCriterionFilter, FilterContainerViewModel> Criteria { get; private set; }

        /// <summary>
        /// Null for the root of the tree, which makes CanRemove false.
        /// </summary>
        public FilterContainerViewModel Parent { get; set; }

        public bool CanRemove
        {
            get
            {
                return !(this.Parent == null);
                }
        }

        private FilterContainer Inner
        {
            get
            {
                return this.inner;
            }

            set
            {
                this.inner = value;
                // Replacing Inner builds new collections over the new model's lists. Bindings
                // still hold the old collections, hence the two notifications that follow.
                this.Containers = new ParentedObservableWrapperCollection<FilterContainerViewModel, FilterContainer, FilterContainerViewModel>(this, value.Containers, ContainerFactory);
                this.Criteria = new ParentedObservableWrapperCollection<SingleCriterionFilterViewModel, SingleCriterionFilter, FilterContainerViewModel>(this, value.Criteria, CriterionFactory);

                this.OnPropertyChanged("Containers");
                this.OnPropertyChanged("Criteria");
            }
        }

        /// <summary>
        /// Removes a child container from the model list; the view model's RemoveCommand reaches
        /// this overload because its Inner is a FilterContainer.
        /// </summary>
        public void RemoveChild(FilterContainer child)
        {
            this.Inner.Containers.Remove(child);
        }

        /// <summary>
        /// Removes a criterion from the model list, using the list's own equality to find it.
        /// </summary>
        public void RemoveChild(SingleCriterionFilter child)
		{
			this.Inner.Criteria.Remove(child);
		}

        public void SetFilterContainer(AutoElementsPlaylist playlist)
        {
            // Makes this view model's model the playlist's Filter; the setter of
            // AutoElementsPlaylistViewModel.Filter works through this call.
            playlist.Filter = this.Inner;
        }

        public void AddCriterion(SingleCriterionFilter criterion)
        {
            this.Inner.Criteria.Add(criterion);
        }

        public void AddContainer(FilterContainer container)
        {
            this.Inner.Containers.Add(container);
        }

        public override void InitShell()
        {
            // Runs only when CanRemove is true, since it calls RemoveChild on Parent, which is
            // null for the root.
            this.RemoveCommand = new InjectionCommand(x => this.Parent.RemoveChild(this.Inner), x => this.CanRemove);

            this.AddContainerCommand = new InjectionCommand(x => this.Inner.Containers.Add(new FilterContainer(true)));

            // A new criterion starts on "File" with the Contains comparison and an empty string
            // value.
            this.AddCriteriaCommand = new InjectionCommand(x => this.Inner.Criteria.Add(new SingleCriterionFilter("File", ComparsionMethod.Contains, string.Empty)));
        }

        public bool IsWrapping(FilterContainer item)
        {
            // Compares the stored model with the given item using ==.
            return inner == item;
        }
    }
}
