using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;

namespace MovieMan.Model.Playlists
{
   /// <summary>
   /// Stores the entries of a playlist in the index by the Id of their media file, and resolves
   /// them against the index that is being loaded.
   /// </summary>
   public static class MediaFileGuidSerializer
   {
      private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

      /// <summary>
      /// The index whose files stored Ids resolve to; MediaFileIndex sets it on construction,
      /// before its playlists are read.
      /// </summary>
      public static MediaFileIndex CurrentRepository { get; set; }

      public static Guid[] ToGuids(IEnumerable<MediaFile> files)
      {
         return files.Select(x => x.Id).ToArray();
      }

      /// <summary>
      /// Replaces the content of files with the media files of ids. An Id that the repository
      /// does not hold (any Id when there is no repository) is dropped with a warning.
      /// </summary>
      public static void Resolve(IEnumerable<Guid> ids, ICollection<MediaFile> files)
      {
         files.Clear();
         foreach (Guid id in ids ?? Enumerable.Empty<Guid>())
         {
            MediaFile file;
            if (CurrentRepository != null && CurrentRepository.TryGetMediaFileByGuid(out file, id.ToString()))
            {
               files.Add(file);
            }
            else
            {
               Logger.Warn(string.Format("Playlist entry {0} is not in the index and is dropped.", id));
            }
         }
      }
   }
}
