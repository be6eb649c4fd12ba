using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using FenraNix.Mvvm;

namespace MovieMan.Model.Playlists.SmartPlaylist
{
   /// <summary>
   /// One condition of a smart playlist: a property path from MediaFile, the comparisons along it
   /// and the value compared against. The layout of ComparsionList is the one
   /// SingleCriterionFilterViewModel builds: one front entry (Any or All) per property step except
   /// the last, one more if the final property is indexed, then the back entry for the final value.
   /// </summary>
   public class SingleCriterionFilter : IDeepClonable<SingleCriterionFilter>
   {
      /// <summary>
      /// An empty criterion, for XmlSerializer; it stays a dummy until a property is chosen.
      /// </summary>
      public SingleCriterionFilter()
      {
         PropertyList = new ObservableCollection<string>();
         ComparsionList = new ObservableCollection<ComparsionMethod>();
      }

      /// <summary>
      /// A criterion on the property path propertyName, whose steps are joined by dots as in
      /// MediaDataProvider.GetPropertyTargets (for example "Cast.Actors"). Indexed steps compare
      /// with Any; comparsion applies to the final value.
      /// </summary>
      public SingleCriterionFilter(string propertyName, ComparsionMethod comparsion, object value)
         : this(propertyName, comparsion, value, false)
      {
      }

      /// <summary>
      /// As above; bypassValidation marks a criterion made by the program itself, which the
      /// editor leaves as it is and IsPatternValid does not check.
      /// </summary>
      public SingleCriterionFilter(string propertyName, ComparsionMethod comparsion, object value, bool bypassValidation)
      {
         PropertyList = new ObservableCollection<string>(propertyName.Split('.'));
         ComparsionList = new ObservableCollection<ComparsionMethod>(
            Enumerable.Repeat(ComparsionMethod.Any, PropertyList.Count - 1));
         if (ComparsionHelper.GetIsIndexedFromPropertyNameList(PropertyList))
         {
            ComparsionList.Add(ComparsionMethod.Any);
         }
         ComparsionList.Add(comparsion);
         Value = value;
         BypassValidation = bypassValidation;
      }

      public ObservableCollection<string> PropertyList { get; set; }

      public ObservableCollection<ComparsionMethod> ComparsionList { get; set; }

      /// <summary>
      /// The value compared against: a string, a number, a DateTime, a TimeSpan (InTheLast and
      /// the TimeSpan comparisons) or a value of the property's own type (Equals). Null imposes
      /// no condition.
      /// </summary>
      [XmlIgnore]
      public object Value { get; set; }

      /// <summary>
      /// Value as XmlSerializer stores it; TimeSpan goes through StoredTimeSpan instead.
      /// </summary>
      [XmlElement("String", typeof(string))]
      [XmlElement("Int", typeof(int))]
      [XmlElement("Long", typeof(long))]
      [XmlElement("Double", typeof(double))]
      [XmlElement("Bool", typeof(bool))]
      [XmlElement("DateTime", typeof(DateTime))]
      [XmlElement("Guid", typeof(Guid))]
      [XmlElement("MovieType", typeof(MovieType))]
      [XmlElement("MediaLanguage", typeof(MediaLanguage))]
      public object StoredValue
      {
         get { return Value is TimeSpan ? null : Value; }
         set { if (value != null) Value = value; }
      }

      /// <summary>
      /// XmlSerializer cannot write a TimeSpan, so a TimeSpan value is stored as an XML duration.
      /// </summary>
      [XmlElement("TimeSpan")]
      public string StoredTimeSpan
      {
         get { return Value is TimeSpan ? XmlConvert.ToString((TimeSpan)Value) : null; }
         set { if (value != null) Value = XmlConvert.ToTimeSpan(value); }
      }

      [XmlAttribute]
      public bool IsInverted { get; set; }

      /// <summary>
      /// A criterion without a property or comparison yet; it takes no part in matching.
      /// </summary>
      public bool IsDummy
      {
         get { return PropertyList == null || PropertyList.Count == 0 || ComparsionList == null || ComparsionList.Count == 0; }
      }

      [XmlIgnore]
      public bool BypassValidation { get; private set; }

      /// <summary>
      /// Whether the criterion can be evaluated: the property path resolves, ComparsionList has
      /// the documented layout, the back comparison suits the final property's type and Value
      /// suits the back comparison.
      /// </summary>
      public bool IsValid
      {
         get
         {
            if (IsDummy || BypassValidation)
            {
               return true;
            }

            System.Reflection.PropertyInfo info;
            try
            {
               info = ComparsionHelper.GetPropertyInfoFromNameList(PropertyList);
            }
            catch (ArgumentException)
            {
               return false;
            }

            var attribute = ComparsionHelper.GetAttributeFromPropertyInfo(info);
            // A final property with an inner type that is not indexed (Cast) needs a further step.
            if (!attribute.IsIndexed && attribute.InnerType != null)
            {
               return false;
            }

            var back = ComparsionList.Last();
            var type = attribute.IsIndexed ? attribute.InnerType : info.PropertyType;
            return ComparsionList.Count == PropertyList.Count + (attribute.IsIndexed ? 1 : 0)
                   && ComparsionList.Take(ComparsionList.Count - 1).All(x => x == ComparsionMethod.Any || x == ComparsionMethod.All)
                   && ComparsionHelper.GetPossibleComparsionsList(type).Contains(back)
                   && IsValueSuitable(back);
         }
      }

      /// <summary>
      /// Evaluates the criterion on a file; a dummy matches every file, inversion applies to the
      /// rest.
      /// </summary>
      public bool IsMatch(MediaFile file)
      {
         if (IsDummy)
         {
            return true;
         }

         bool result = ComparsionHelper.CompareInformation(file, ComparsionList[0], PropertyList[0],
            ComparsionList.Skip(1), PropertyList.Skip(1), Value);
         return IsInverted ? !result : result;
      }

      /// <summary>
      /// The copy does not bypass validation: a duplicated hard-coded playlist is the user's to
      /// edit.
      /// </summary>
      public SingleCriterionFilter DeepClone()
      {
         return new SingleCriterionFilter
         {
            PropertyList = new ObservableCollection<string>(PropertyList),
            ComparsionList = new ObservableCollection<ComparsionMethod>(ComparsionList),
            Value = Value,
            IsInverted = IsInverted
         };
      }

      private bool IsValueSuitable(ComparsionMethod comparsion)
      {
         if (Value == null || (comparsion & (ComparsionMethods.StringComparsion | ComparsionMethods.OtherComparsion | ComparsionMethods.BooleanComparsion)) != 0)
         {
            return true;
         }
         if ((comparsion & ComparsionMethods.NumberComparsion) != 0)
         {
            return Value is int || Value is long || Value is double || Value is float;
         }
         if (comparsion == ComparsionMethod.InTheLast || (comparsion & ComparsionMethods.TimeSpanComparsion) != 0)
         {
            return Value is TimeSpan;
         }
         return Value is DateTime;
      }
   }
}
