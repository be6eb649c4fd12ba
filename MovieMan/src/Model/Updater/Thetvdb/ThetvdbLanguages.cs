/*
 * Fixed table of the languages that FromCode can match, each given as a display name and a code.
 */
namespace MovieMan.Model.Updater.Thetvdb
{
    public static class ThetvdbLanguages
    {
        /// <summary>
        /// Declared before StaticLanguages so it is already set when the array below is built,
        /// because static initializers run in textual order. As a result, FromCode's fallback and
        /// the table entry are the same object.
        /// </summary>
        public static readonly ThetvdbLanguage English = new ThetvdbLanguage("English", "en");

        private static readonly ThetvdbLanguage[] StaticLanguages = new[]
        {
            new ThetvdbLanguage("čeština", "cs"),
            new ThetvdbLanguage("Dansk", "da"),
            new ThetvdbLanguage("Deutsch", "de"),
            English,
            new ThetvdbLanguage("Español", "es"),
            new ThetvdbLanguage("Ελληνικά", "el"),
            new ThetvdbLanguage("Français", "fr"),
            new ThetvdbLanguage("Hrvatski", "hr"),
            new ThetvdbLanguage("Italiano", "it"),
            new ThetvdbLanguage("Magyar", "hu"),
            new ThetvdbLanguage("Nederlands", "nl"),
            new ThetvdbLanguage("Norsk", "no"),
            new ThetvdbLanguage("Polski", "pl"),
            new ThetvdbLanguage("Português", "pt"),
            new ThetvdbLanguage("русский язык", "ru"),
            new ThetvdbLanguage("Slovenski", "sl"),
            new ThetvdbLanguage("Suomeksi", "fi"),
            new ThetvdbLanguage("Svenska", "sv"),
            new ThetvdbLanguage("Türkçe", "tr"),
            new ThetvdbLanguage("עברית", "he"),
            new ThetvdbLanguage("日本語", "ja"),
            new ThetvdbLanguage("中文", "zh"),
            new ThetvdbLanguage("한국어", "ko"),
        }; 

        /// <summary>
        /// Returns the static array itself, so every caller sees the same instances.
        /// </summary>
        public static ThetvdbLanguage[] Languages
        {
            get
            {
                return StaticLanguages;
            }
        }
    }
}
