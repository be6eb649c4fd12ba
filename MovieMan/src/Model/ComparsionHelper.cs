/*
 * Evaluates filter conditions against media objects by reflection, and lists which comparisons fit
 * a property's type. CompareInformation reads one property named by a MediaDataAttribute-tagged
 * property, then compares it by the family of the given ComparsionMethod: boolean, date, number,
 * string, time span or plain equality. A property whose attribute has an InnerType is followed by
 * recursing into its value. Indexed properties are walked item by item under All or Any semantics.
 * The remaining helpers resolve property-name paths starting at MediaFile, so callers can learn
 * the final property, whether a path crosses an indexed property, and which comparisons its type
 * allows.
 */
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace MovieMan.Model
{
    using System;
    using System.Collections.Generic;
    using Microsoft.CSharp.RuntimeBinder;

    public static class ComparsionHelper
    {
        #region Methods

        /// <summary>
        /// Each nesting level consumes the first entry of innerComparsions and innerPropertyNames
        /// and passes the rest on, so both sequences must hold at least as many entries as there
        /// are nested or indexed levels. comparsionValue is passed down unchanged to the level that
        /// finally compares.
        /// </summary>
        public static bool CompareInformation(object objectToCompare, ComparsionMethod comparsion, string propertyName, IEnumerable<ComparsionMethod> innerComparsions,
                                              IEnumerable<string> innerPropertyNames, object comparsionValue)
        {
            // A null comparsionValue lets every object pass, while a null object fails any real
            // comparison.
            if (comparsionValue == null)
            {
                // no comparsion possible
                return true;
            }

            if (objectToCompare == null)
            {
                return false;
            }

            var isSelf = false;
            dynamic property;
            MediaDataAttribute propertyAttribute = null;
            // The object itself is compared only when no name is given and the method has bits
            // outside the indexed group. A bare All or Any with no name still goes to the property
            // lookup.
            if (string.IsNullOrEmpty(propertyName) && (comparsion & ~ComparsionMethods.IndexedComparsion) != 0)
            {
                // compare self
                isSelf = true;
                property = objectToCompare;
            }
            else
            {
                PropertyInfo info = objectToCompare.GetType().GetProperty(propertyName); 
                // The property must carry a MediaDataAttribute declared directly on it, since the
                // first one found is cast without a check.
                propertyAttribute = (MediaDataAttribute)info.GetCustomAttributes(typeof (MediaDataAttribute), false)[0];
                property = info.GetValue(objectToCompare, null);
            }

            if (isSelf || !propertyAttribute.IsIndexed)
            {
                // 1. case
                if (!isSelf && propertyAttribute.InnerType != null)
                {
                    return CompareInformation(property,
                        innerComparsions.First(),
                        innerPropertyNames.First(),
                        innerComparsions.Skip(1),
                        innerPropertyNames.Skip(1),
                        comparsionValue);
                }
                // Each block first tests the family bits, then matches exact members. A value that
                // carries a family's bits but matches no case falls through to the later families
                // and can end at the final throw.
                if ((comparsion & ComparsionMethods.BooleanComparsion) != 0)
                {
                    bool isSet = (bool)property;
                    switch (comparsion)
                    {
                        case ComparsionMethod.True:
                            return isSet;
                        case ComparsionMethod.False:
                            return !isSet;
                    }
                }

                if ((comparsion & ComparsionMethods.DateTimeComparsion) != 0)
                {
                    DateTime date = (DateTime)property;
                    switch (comparsion)
                    {
                        case ComparsionMethod.DateTimeIs:
                            var dateChosen = (DateTime)comparsionValue;
                            return date.Equals(dateChosen);
                        case ComparsionMethod.InTheLast:
                            // InTheLast takes a TimeSpan rather than a date. With 7 days it passes
                            // when the date lies after the current time minus 7 days, so a future
                            // date also passes.
                            return DateTime.Now.Subtract((TimeSpan)comparsionValue) < date;
                        case ComparsionMethod.OlderThan:
                            dateChosen = (DateTime)comparsionValue;
                            return date < dateChosen;
                        case ComparsionMethod.YoungerThan:
                            dateChosen = (DateTime)comparsionValue;
                            return date > dateChosen;
                    }
                }

                if ((comparsion & ComparsionMethods.NumberComparsion) != 0)
                {
                    return CompareNumbers(property, comparsionValue, comparsion);
                }

                if ((comparsion & ComparsionMethods.StringComparsion) != 0)
                {
                    // A null property reads as an empty string, and both sides are lowercased, so
                    // the match ignores case. For example "Alien" Contains "ali" is true.
                    string comparedToString = property == null ? string.Empty : property.ToString().ToLower();

                    switch (comparsion)
                    {
                        case ComparsionMethod.StringIs:
                            return comparedToString == comparsionValue.ToString().ToLower();
                        case ComparsionMethod.Contains:
                            return comparedToString.Contains(comparsionValue.ToString().ToLower());
                        case ComparsionMethod.StartsWith:
                            return comparedToString.StartsWith(comparsionValue.ToString().ToLower());
                        case ComparsionMethod.EndsWith:
                            return comparedToString.EndsWith(comparsionValue.ToString().ToLower());
                    }
                }

                if ((comparsion & ComparsionMethods.TimeSpanComparsion) != 0) 
                {
                    // The unboxing cast needs the property to be a TimeSpan; any other runtime
                    // type throws.
                    TimeSpan time = (TimeSpan)property;
                    switch (comparsion)
                    {
                        case ComparsionMethod.TimeSpanIs:
                            return time == (TimeSpan)comparsionValue;
                        case ComparsionMethod.LongerThan:
                            return time > (TimeSpan)comparsionValue;
                        case ComparsionMethod.ShorterThan:
                            return time < (TimeSpan)comparsionValue;
                    }
                }

                if ((comparsion & ComparsionMethods.OtherComparsion) != 0)
                {
                    return property.Equals(comparsionValue);
                }

            }
            else
            {
                // 2. case
                if ((comparsion & ComparsionMethods.IndexedComparsion) == 0)
                {
                    Debug.WriteLine("Indexed property but comparsion is none of indexed sort. Trying anyway...");
                }

                // All is tested before Any, so a value holding All's bits always takes this path.
                // An empty list passes under All and fails under Any.
                if ((comparsion & ComparsionMethod.All) == ComparsionMethod.All)
                {
                    foreach (var item in property)
                    {
                        // As with Any, a null name compares the list item itself.
                        if (!CompareInformation(
                                item,
                                innerComparsions.First(),
                                innerPropertyNames.FirstOrDefault(),
                                innerComparsions.Skip(1),
                                innerPropertyNames.Skip(1),
                                comparsionValue))
                        {
                            return false;
                        }
                    }
                    return true;
                }
                if ((comparsion & ComparsionMethod.Any) == ComparsionMethod.Any)
                {
                    foreach (var item in property)
                    {
                        if (CompareInformation(
                                item,
                                innerComparsions.First(),
                                innerPropertyNames.FirstOrDefault(),
                                innerComparsions.Skip(1),
                                innerPropertyNames.Skip(1),
                                comparsionValue))
                        {
                            return true;
                        }
                    }
                    return false;
                }

            }
            // Reached when no family block returned, for example a date method on a self
            // comparison that matched no case, or indexed comparisons without All or Any bits.
            throw new Exception("Badcode");

        }

        /// <summary>
        /// This Method gets the property list (string) pointed to a instance of MediaFile.
        /// </summary>
        /// <param name="propertyList"></param>
        /// <returns></returns>
        public static PropertyInfo GetPropertyInfoFromNameList(IEnumerable<string> propertyList)
        {
            // Any failure while walking the path, including a name that does not resolve or lacks
            // the attribute, is rethrown as an ArgumentException with the cause as inner
            // exception.
            try
            {
                PropertyInfo info = null;
                Type startType = typeof (MediaFile);

                // Each name is looked up on the current type. An indexed property moves the walk
                // to its InnerType, the element type, and any other property moves it to the
                // declared property type. For names A then B, B is looked up on A's element type
                // if A is indexed.
                foreach (string propertyName in propertyList)
                {
                    info = startType.GetProperty(propertyName);
                    MediaDataAttribute attr = GetAttributeFromPropertyInfo(info);
                    if (attr.IsIndexed)
                    {
                        startType = attr.InnerType;
                    }
                    else
                    {
                        startType = info.PropertyType;
                    }
                }

                // Returns the last property resolved, or null for an empty list.
                return info;
            }
            catch (Exception e)
            {
                throw new ArgumentException("Property list could not be resolved right.", "propertyList", e);
            }
        }

        public static MediaDataAttribute GetAttributeFromPropertyInfo(PropertyInfo info)
        {
            // Unlike the lookup inside CompareInformation, this search includes inherited
            // attributes.
            object[] attr = info.GetCustomAttributes(typeof(MediaDataAttribute), true);
            if (attr.Count() == 0)
            {
                throw new ArgumentException("This property has no MediaDataAttribute", "info");
            }
            return (MediaDataAttribute)attr[0];
        }

        /// <summary>
        /// Reports only whether the last property of the path is indexed.
        /// </summary>
        public static bool GetIsIndexedFromPropertyNameList(IEnumerable<string> propertyList)
        {
            return GetAttributeFromPropertyInfo(GetPropertyInfoFromNameList(propertyList)).IsIndexed;
        }

        public static bool IsAnyIndexedInPropertyNameList(IEnumerable<string> propertyList)
        {
            // Resolves every prefix of the path, lengths 1 to n, from MediaFile again, so an
            // indexed property at any depth is found. The list is enumerated once per prefix.
            for (int i = 1; i <= propertyList.Count(); i++)
            {
                if (GetIsIndexedFromPropertyNameList(propertyList.Take(i)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matching is by exact type, so nullable types or other numeric types such as decimal get
        /// only Equals.
        /// </summary>
        public static IEnumerable<ComparsionMethod> GetPossibleComparsionsList(Type type)
        {
            if (type == typeof(string) || type == typeof(string))
            {
                return ExpandFlags<ComparsionMethod>(ComparsionMethods.StringComparsion);
            } 
            
            if (type == typeof(int)
             || type == typeof(int)
             || type == typeof(long)
             || type == typeof(long)
             || type == typeof(double)
             || type == typeof(double)
             || type == typeof(float)
             || type == typeof(float))
            {
                return ExpandFlags<ComparsionMethod>(ComparsionMethods.NumberComparsion);
            }
            
            if (type == typeof(bool)
             || type == typeof(bool))
            {
                return ExpandFlags<ComparsionMethod>(ComparsionMethods.BooleanComparsion);
            }
            
            if (type == typeof(TimeSpan))
            {
                return ExpandFlags<ComparsionMethod>(ComparsionMethods.TimeSpanComparsion);
            }
            
            if (type == typeof(DateTime))
            {
                return ExpandFlags<ComparsionMethod>(ComparsionMethods.DateTimeComparsion);
            }
            
            return new List<ComparsionMethod>() { ComparsionMethod.Equals };
        }

        /// <summary>
        /// Returns each enum member whose bits all lie within the flag's bits, in Enum.GetValues
        /// order. This includes combined members, and zero only when includeZeroValue is set. For a
        /// mask 0b0110, members 0b0010, 0b0100 and 0b0110 are kept and 0b1000 is dropped.
        /// </summary>
        private static IEnumerable<T> ExpandFlags<T>(T flag, bool includeZeroValue = false)
        {
            var returnValue = new List<T>();
            // The unboxing cast to int below only succeeds for int-backed enums, which this check
            // enforces.
            if (Enum.GetUnderlyingType(typeof(T)) != typeof(int))
            {
                throw new ArgumentException("Flag is not member of an int-enum.");
            } 

            int mask = Convert.ToInt32(flag);
            foreach (var flagEnumValue in Enum.GetValues(typeof(T)))
            {
                var value = (int) flagEnumValue;

                if (!includeZeroValue && value == 0)
                {
                    continue;
                }

                if ((value & mask) == value)
                {
                    returnValue.Add((T)flagEnumValue);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Both operands are dynamic, so the operators bind at runtime to the actual numeric types,
        /// and an int compares with a double through normal promotion. Operands without a matching
        /// operator raise a binder error, reported here as InvalidOperationException.
        /// </summary>
        private static bool CompareNumbers(dynamic number, dynamic compareNumber, ComparsionMethod method)
        {
            try
            {
                switch (method)
                {
                    case ComparsionMethod.NumberIs:
                        return number == compareNumber;
                    case ComparsionMethod.BiggerThan:
                        return number > compareNumber;
                    case ComparsionMethod.LessThan:
                        return number < compareNumber;
                    default:
                        // Number-family methods other than the three handled ones throw here, even
                        // though their bits selected this helper.
                        throw new ArgumentOutOfRangeException("method");
                }
            }
            catch (RuntimeBinderException e)
            {
                throw new InvalidOperationException("Not both are numbers.", e);
            }
        }
        #endregion
    }
}
