// Part of the replacement for the gong-wpf-dragdrop package (not served here), written from its
// callers in MovieMan: the playlist drop handlers test DropInfo.Data with
// "is IEnumerable<MediaFileViewModel>", so the dragged items travel as a typed List.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GongSolutions.Wpf.DragDrop.Utilities
{
    /// <summary>
    /// Copies untyped item collections into generic lists.
    /// </summary>
    public static class TypedList
    {
        /// <summary>
        /// Copies the items into a List&lt;T&gt; where T is the most derived class all non-null
        /// items share (object if there is none, no item, or a
        /// null among value-type items).
        /// </summary>
        public static IList Create(IEnumerable items)
        {
            List<object> copy = items.Cast<object>().ToList();
            Type itemType = CommonType(copy.Where(x => x != null).Select(x => x.GetType()).Distinct().ToList());
            if (itemType.IsValueType && copy.Contains(null))
            {
                itemType = typeof(object);
            }
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
            foreach (object item in copy)
            {
                list.Add(item);
            }
            return list;
        }

        private static Type CommonType(IList<Type> types)
        {
            if (types.Count == 0)
            {
                return typeof(object);
            }
            // Walk up from the first type until every other type derives from it.
            Type candidate = types[0];
            while (!types.All(t => candidate.IsAssignableFrom(t)))
            {
                candidate = candidate.BaseType;
            }
            return candidate;
        }
    }
}
