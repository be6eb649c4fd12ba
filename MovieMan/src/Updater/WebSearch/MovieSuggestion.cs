using System;

namespace MovieMan.Updater.WebSearch
{
    /// <summary>
    /// Holds one movie suggestion as four string properties with public setters; only Name and
    /// AlternativeName are used by ToString.
    /// </summary>
    public class MovieSuggestion
    {
        public string Id
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string AlternativeName
        {
            get;
            set;
        }

        public string ReleaseYear
        {
            get;
            set;
        }

        public override string ToString()
        {
            // Only an exactly empty AlternativeName returns the bare name; a null one goes to the
            // else branch, so Name "Heat" with a null AlternativeName gives "Heat aka ".
            if (this.AlternativeName == String.Empty)
            {
                return String.Format("{0}", this.Name);
            }
            else
            {
                return String.Format("{0} aka {1}", this.Name, this.AlternativeName);
            }
        }
    }
}
