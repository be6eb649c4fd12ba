using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MovieMan.Model;
using MovieMan.Settings;
using MovieMan.View;
using MovieMan.ViewModel;

namespace MovieMan.Extensions
{
   /// <summary>
   /// Finds media files below a folder and checks and mends file names.
   /// </summary>
   public class FileSystemHelper
   {
      /// <summary>
      /// The characters Windows forbids in a file or folder name, besides the path separators.
      /// </summary>
      private static readonly char[] InvalidNameChars =
         "<>:\"|?*".ToCharArray().Concat(Enumerable.Range(0, 32).Select(x => (char)x)).ToArray();

      /// <summary>
      /// A part marker such as "CD1", "part 2" or "disc-3" ahead of the extension.
      /// </summary>
      private static readonly Regex PartPattern = new Regex(@"^(.*?)[ ._-]*(cd|part|disc|disk|dvd|pt)[ ._-]*\d+(\.[^.]*)?$", RegexOptions.IgnoreCase);

      private static FileSystemHelper helper;

      private FileSystemHelper()
      {
      }

      public static FileSystemHelper Helper
      {
         get { return helper ?? (helper = new FileSystemHelper()); }
      }

      /// <summary>
      /// The media files below directory, with the extensions of the settings.
      /// </summary>
      public IEnumerable<MediaFileStructure> SearchMediaFilesRecursive(string directory, bool joinMultiPartFiles, bool detectDvdFolders)
      {
         return SearchMediaFilesRecursive(directory, ProgramSettings.Current.MediaFileExtensions, joinMultiPartFiles, detectDvdFolders);
      }

      /// <summary>
      /// The files below directory and its subfolders whose extension is one of extensions (with
      /// the dot, in any case). With detectDvdFolders a folder holding VIDEO_TS.IFO is one item
      /// made of its VOB files. With joinMultiPartFiles the parts of a movie split over several
      /// files ("CD1", "part 2") are handed to the user, who decides which of them form one item.
      /// </summary>
      public IEnumerable<MediaFileStructure> SearchMediaFilesRecursive(string directory, List<string> extensions, bool joinMultiPartFiles, bool detectDvdFolders)
      {
         var result = new List<MediaFileStructure>();
         var candidates = new List<GroupedString>();
         foreach (var folder in new[] { directory }.Concat(Directory.EnumerateDirectories(directory, "*", SearchOption.AllDirectories)))
         {
            if (detectDvdFolders && Directory.EnumerateFiles(folder).Any(x => Path.GetFileName(x).Equals("VIDEO_TS.IFO", StringComparison.OrdinalIgnoreCase)))
            {
               result.Add(MediaFileStructure.FromVideoTsFolder(folder));
               continue;
            }

            var files = Directory.EnumerateFiles(folder)
               .Where(x => extensions.Any(e => e.Equals(Path.GetExtension(x), StringComparison.OrdinalIgnoreCase)))
               .OrderBy(x => x, StringComparer.OrdinalIgnoreCase);
            foreach (var group in files.GroupBy(x => joinMultiPartFiles ? PartGroup(x) : x))
            {
               if (group.Count() > 1)
               {
                  candidates.AddRange(group.Select(x => new GroupedString(group.Key, x)));
               }
               else
               {
                  result.Add(new MediaFileStructure(group.First()));
               }
            }
         }

         // Parts the index holds already come back as the index holds them, so a rescan asks
         // only about new ones.
         var known = MediaFileIndex.CurrentlyUsed == null || candidates.Count == 0
            ? new List<MediaFileStructure>()
            : MediaFileIndex.CurrentlyUsed.AllFiles.Select(MediaFileStructure.FromMediaFile)
               .Where(x => candidates.Any(c => x.Contains(c.Value))).ToList();
         result.AddRange(known);
         candidates.RemoveAll(c => known.Any(x => x.Contains(c.Value)));
         if (candidates.Count > 0)
         {
            result.AddRange(PromptDeflateCanidates(candidates));
         }

         return result;
      }

      /// <summary>
      /// path with every character that Windows forbids in a name replaced by "_"; the root and
      /// the separators stay.
      /// </summary>
      public string ValidatePath(string path)
      {
         var root = Path.IsPathRooted(path) ? Path.GetPathRoot(path) : string.Empty;
         var rest = path.Substring(root.Length);
         return root + new string(rest.Select(x => InvalidNameChars.Contains(x) ? '_' : x).ToArray());
      }

      /// <summary>
      /// Whether folder is directory or lies in it, compared up to a separator, so C:\TV\Show
      /// holds C:\TV\Show\S01 but not C:\TV\Show2.
      /// </summary>
      public bool IsInFolder(string folder, string directory)
      {
         return (folder + Path.DirectorySeparatorChar).StartsWith(directory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
      }

      /// <summary>
      /// Whether path is a usable file name or path: not empty and nothing to replace.
      /// </summary>
      public bool IsValidFileNameOrPath(string path)
      {
         return !string.IsNullOrWhiteSpace(path) && ValidatePath(path) == path;
      }

      /// <summary>
      /// The user's grouping of the candidates. The monitor scans in a BackgroundWorker, and the
      /// prompt is a window, so it runs on the UI thread.
      /// </summary>
      private static List<MediaFileStructure> PromptDeflateCanidates(List<GroupedString> candidates)
      {
         return Controller.Current.UiDispatcher.Invoke(() => UserPromtHelper.Current.PromptDeflateCanidates(candidates));
      }

      /// <summary>
      /// The folder and the name without its part marker, so the parts of one movie share it.
      /// </summary>
      private static string PartGroup(string file)
      {
         var match = PartPattern.Match(Path.GetFileName(file));
         return match.Success ? Path.Combine(Path.GetDirectoryName(file), match.Groups[1].Value + match.Groups[3].Value) : file;
      }
   }
}
