/*
 * A list of NameSuggestion that also implements ISuggestions; its constructors only pass items to
 * List.
 */
using System.Collections.Generic;

namespace MovieMan.Model.Updater
{
    public class NameSuggestions : List<NameSuggestion>, ISuggestions
    {
        public NameSuggestions()
        {

        }
        public NameSuggestions(params NameSuggestion[] items) : base(items)
        {

        }

        public NameSuggestions(IEnumerable<NameSuggestion> items) : base(items)
        {

        }
    }
}
