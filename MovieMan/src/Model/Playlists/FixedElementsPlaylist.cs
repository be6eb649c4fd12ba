using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

namespace MovieMan.Model.Playlists
{
   /// <summary>
   /// A playlist of files the user put in it. The index stores the files by their Id.
   /// </summary>
   public class FixedElementsPlaylist : MediaFilePlaylist
   {
      public FixedElementsPlaylist()
      {
         Files = new ObservableCollection<MediaFile>();
      }

      [XmlIgnore]
      public ObservableCollection<MediaFile> Files { get; private set; }

      /// <summary>
      /// Files as stored in the index; reading them back resolves each Id through
      /// MediaFileGuidSerializer.CurrentRepository.
      /// </summary>
      [XmlArray("Files")]
      [XmlArrayItem("Id")]
      public Guid[] FileIds
      {
         get { return MediaFileGuidSerializer.ToGuids(Files); }
         set { MediaFileGuidSerializer.Resolve(value, Files); }
      }

      public TimeSpan TotalDuration
      {
         get { return Files.Aggregate(TimeSpan.Zero, (sum, file) => sum + file.Duration); }
      }

      /// <summary>
      /// The size in bytes of the files that exist.
      /// </summary>
      public long TotalSize
      {
         get { return Files.Select(x => x.FileSize).Where(x => x > 0).Sum(); }
      }
   }
}
