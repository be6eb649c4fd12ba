using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using FenraNix.Mvvm;

namespace MovieMan.Model.Playlists.SmartPlaylist
{
   /// <summary>
   /// One node of a smart playlist's filter tree: its criteria and nested containers joined by
   /// AND or OR. Dummy criteria and containers without any condition take no part; a container
   /// without any condition matches every file.
   /// </summary>
   public class FilterContainer : IDeepClonable<FilterContainer>
   {
      public FilterContainer()
         : this(true)
      {
      }

      public FilterContainer(bool isLogicalAnd)
      {
         IsLogicalAnd = isLogicalAnd;
         Containers = new ObservableCollection<FilterContainer>();
         Criteria = new ObservableCollection<SingleCriterionFilter>();
      }

      [XmlAttribute]
      public bool IsLogicalAnd { get; set; }

      public ObservableCollection<FilterContainer> Containers { get; set; }

      public ObservableCollection<SingleCriterionFilter> Criteria { get; set; }

      /// <summary>
      /// Whether every criterion in the tree can be evaluated.
      /// </summary>
      public bool IsValid
      {
         get { return Criteria.All(x => x.IsValid) && Containers.All(x => x.IsValid); }
      }

      public bool IsMatch(MediaFile file)
      {
         var criteria = Criteria.Where(x => !x.IsDummy);
         var containers = Containers.Where(x => x.HasConditions);
         if (!criteria.Any() && !containers.Any())
         {
            return true;
         }
         return IsLogicalAnd
            ? criteria.All(x => x.IsMatch(file)) && containers.All(x => x.IsMatch(file))
            : criteria.Any(x => x.IsMatch(file)) || containers.Any(x => x.IsMatch(file));
      }

      /// <summary>
      /// Whether the tree names the property (the first step of a criterion's path), so a change
      /// of it can change the result.
      /// </summary>
      public bool IsUsing(string propertyName)
      {
         return Criteria.Any(x => !x.IsDummy && x.PropertyList[0] == propertyName) || Containers.Any(x => x.IsUsing(propertyName));
      }

      public FilterContainer DeepClone()
      {
         return new FilterContainer(IsLogicalAnd)
         {
            Containers = new ObservableCollection<FilterContainer>(Containers.Select(x => x.DeepClone())),
            Criteria = new ObservableCollection<SingleCriterionFilter>(Criteria.Select(x => x.DeepClone()))
         };
      }

      private bool HasConditions
      {
         get { return Criteria.Any(x => !x.IsDummy) || Containers.Any(x => x.HasConditions); }
      }
   }
}
