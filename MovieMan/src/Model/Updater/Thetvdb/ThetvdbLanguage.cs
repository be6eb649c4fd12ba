/*
 * Pairs a language's display name with its code. FromCode searches the fixed list in
 * ThetvdbLanguages and falls back to English for any code it does not find, null included, so it
 * never returns null; for example, code xx gives English.
 */
using System.Linq;

namespace MovieMan.Model.Updater.Thetvdb
{
    public class ThetvdbLanguage
    {
        private string name;
        private string code;

        public ThetvdbLanguage(string name, string code)
        {
            Name = name;
            Code = code;
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                code = value;
            }
        }

        public static ThetvdbLanguage FromCode(string code)
        {
            ThetvdbLanguage language = ThetvdbLanguages.Languages.FirstOrDefault(x => x.Code == code);
            return language ?? ThetvdbLanguages.English;
        }
    }
}
