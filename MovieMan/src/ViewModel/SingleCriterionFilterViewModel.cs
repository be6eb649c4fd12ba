/*
 * Wraps one filter criterion and splits its comparison list into two choices: a front-end method
 * (Any or All) for the steps through the property path, and a back-end method for the final value.
 * The overridden OnPropertyChanged keeps these in sync with the wrapped filter. Changing either
 * choice rebuilds ComparsionList, and changing the property path recomputes the compared type and
 * the allowed comparisons, falling back to the first allowed one if needed. Dummy filters, and
 * filters with BypassValidation set, skip this logic and raise only the plain notification.
 */
using FenraNix.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FenraNix.Collections;
using MovieMan.Model;
using MovieMan.Model.Playlists.SmartPlaylist;

namespace MovieMan.ViewModel
{
    public class SingleCriterionFilterViewModel : ViewModelBase, IWrapper<SingleCriterionFilter>, IParented<FilterContainerViewModel>
    {
        private ComparsionMethod comparsionListFrontEnd;
        private ComparsionMethod comparsionListBackEnd;

        /// <summary>
        /// Filled once in the static constructor from MediaDataProvider and shared by all
        /// instances.
        /// </summary>
        public static List<string> TargetProperties { get; private set; }
        /// <summary>
        /// The choices available for the front-end method.
        /// </summary>
        public static List<ComparsionMethod> IndexedComparsions { get; private set; }

        static SingleCriterionFilterViewModel()
        {
            TargetProperties = new List<string>(MediaDataProvider.GetPropertyTargets());
            IndexedComparsions = new List<ComparsionMethod> {
                ComparsionMethod.Any, ComparsionMethod.All
            };
        }

        /// <summary>
        /// For a real filter, the back end is read from the last list entry and the front end from
        /// the first entry masked with ComparsionMethods.IndexedComparsion, falling back to Any
        /// when no masked bits remain. The list must therefore hold at least one entry, or Last
        /// throws.
        /// </summary>
        public SingleCriterionFilterViewModel(SingleCriterionFilter inner)
        {
            Inner = inner;
            if (IsNoDummy)
            {
                comparsionListBackEnd = inner.ComparsionList.Last();
                var indexedComparsion = inner.ComparsionList[0] & ComparsionMethods.IndexedComparsion;
                comparsionListFrontEnd = indexedComparsion == 0 ? ComparsionMethod.Any : indexedComparsion;
                // The fields are assigned directly, so no rebuild has happened yet. This
                // notification computes the comparison type and the allowed comparisons, and may
                // replace the back end, which in turn rebuilds the list.
                OnPropertyChanged("PropertyList");
            }
            InitShell();
        }

        public ObservableCollection<ComparsionMethod> ComparsionList
        {
            get { return Inner.ComparsionList; }
            set
            {
                Inner.ComparsionList = value;
                OnPropertyChanged("ComparsionList");
            }
        }
        public bool IsInverted
        {
            get { return Inner.IsInverted; }
            set
            {
                Inner.IsInverted = value;
                OnPropertyChanged("IsInverted");
            }
        }
        public bool IsNoDummy
        {
            get { return !Inner.IsDummy; }
        }
        /// <summary>
        /// The setter raises PropertyList first, which recomputes the type and the allowed
        /// comparisons. It then raises IsNoDummy and IsAnyPropertyIndexed, whose values depend on
        /// the path.
        /// </summary>
        public ObservableCollection<string> PropertyList
        {
            get { return Inner.PropertyList; }
            set
            {
                Inner.PropertyList = value;
                OnPropertyChanged("PropertyList");
                OnPropertyChanged("IsNoDummy");
                OnPropertyChanged("IsAnyPropertyIndexed");
            }
        }
        public object Value
        {
            get { return Inner.Value; }
            set
            {
                Inner.Value = value;
                OnPropertyChanged("Value");
            }
        }
        public FilterContainerViewModel Parent { get; set; }

        public ComparsionMethod ComparsionListFrontEnd
        {
            get { return comparsionListFrontEnd; }
            set
            {
                comparsionListFrontEnd = value;
                OnPropertyChanged("ComparsionListFrontEnd");
            }
        }
        public ComparsionMethod ComparsionListBackEnd
        {
            get { return comparsionListBackEnd; }
            set
            {
                comparsionListBackEnd = value;
                OnPropertyChanged("ComparsionListBackEnd");
            }
        }
        public ObservableCollection<ComparsionMethod> PossibleComparsions { get; private set; }

        public bool IsAnyPropertyIndexed
        {
            get
            {
                return ComparsionHelper.IsAnyIndexedInPropertyNameList(PropertyList);
            }
        }
        /// <summary>
        /// Null when the property path is empty. Otherwise it is the element type for an indexed
        /// property, or the property's declared type.
        /// </summary>
        public Type CurrentComparsionType { get; set; }

        private SingleCriterionFilter Inner { get; set; }

        public InjectionCommand RemoveCommand { get; private set; }
        public InjectionCommand ToggleInvertedCommand { get; private set; }

        public override void InitShell()
        {
            // Parent must be set before this command runs. The wrapped filter is handed to the
            // parent, not this view model.
            RemoveCommand = new InjectionCommand(x => Parent.RemoveChild(Inner));
            ToggleInvertedCommand = new InjectionCommand(x => IsInverted = !IsInverted);
        }

        /// <summary>
        /// Matches by reference, so a different filter with equal contents does not count.
        /// </summary>
        public bool IsWrapping(SingleCriterionFilter item)
        {
            return ReferenceEquals(Inner, item);
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            if (IsNoDummy && !Inner.BypassValidation)
            {
                // The list gets one front entry per step before the last name, one more if the
                // path is indexed, and then the back end. For example, a path of three names that
                // is not indexed gives [F, F, B], and an indexed one gives [F, F, F, B].
                if (propertyName == "ComparsionListBackEnd" || propertyName == "ComparsionListFrontEnd")
                {
                    bool isIndexed = ComparsionHelper.GetIsIndexedFromPropertyNameList(PropertyList);
                    var comparsions = new List<ComparsionMethod>();
                    for (int i = 0; i < PropertyList.Count - 1; i++)
                    {
                        comparsions.Add(ComparsionListFrontEnd);
                    }
                    if (isIndexed)
                    {
                        comparsions.Add(comparsionListFrontEnd);
                    }
                    comparsions.Add(ComparsionListBackEnd);
                    // The ComparsionList setter already raises its notification, so ComparsionList
                    // is announced twice. Neither name matches the cases handled here, so no
                    // further rebuild follows.
                    ComparsionList = new ObservableCollection<ComparsionMethod>(comparsions);
                    OnPropertyChanged("ComparsionList");
                }
                if (propertyName == "PropertyList")
                {
                    var propertyInfo = ComparsionHelper.GetPropertyInfoFromNameList(PropertyList);
                    if (PropertyList.Count == 0)
                    {
                        CurrentComparsionType = null;
                    }
                    else
                    {
                        CurrentComparsionType = ComparsionHelper.GetAttributeFromPropertyInfo(propertyInfo).IsIndexed
                            ? ComparsionHelper.GetAttributeFromPropertyInfo(propertyInfo).InnerType
                            : propertyInfo.PropertyType;
                        PossibleComparsions = new ObservableCollection<ComparsionMethod>(ComparsionHelper.GetPossibleComparsionsList(CurrentComparsionType));
                        if (!PossibleComparsions.Contains(ComparsionListBackEnd))
                        {
                            // Going through the property re-enters this method with
                            // "ComparsionListBackEnd" and so rebuilds the list. The allowed list
                            // must not be empty, or First throws.
                            ComparsionListBackEnd = PossibleComparsions.First();
                        }
                        else
                        {
                            // Rebuilt for a kept one too: the new path may need another number
                            // of front entries (e.g. File to Genres).
                            OnPropertyChanged("ComparsionListBackEnd");
                        }
                    }
                    // PossibleComparsions and CurrentComparsionType do not raise notifications
                    // when set, so they are announced here.
                    OnPropertyChanged("PossibleComparsions");
                    OnPropertyChanged("CurrentComparsionType");
                }
            }
            // The base notification is raised last, so listeners receive the nested notifications,
            // such as ComparsionList, before the name that caused them.
            base.OnPropertyChanged(propertyName);
        }
    }
}
