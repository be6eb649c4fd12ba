/*
 * Describes one mirror: Path replaces the mirrorpath token in URL templates, and MirrorType tells
 * which kind of request, such as XML search, zip archive or banner image, the mirror serves.
 */
namespace MovieMan.Model.Updater.Thetvdb
{
    public class ThetvdbMirror
    {
        private string path;
        private ThetvdbMirrorType type;

        public ThetvdbMirror()
        {
        }

        public string Path
        {
            get
            {
                return path;
            }
            set
            {
                path = value;
            }
        }

        public ThetvdbMirrorType MirrorType
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }
    }
}
