using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using FenraNix.Mvvm;
using MovieMan.Model.Playlists.SmartPlaylist;

namespace MovieMan.Model.Playlists
{
   /// <summary>
   /// A smart playlist: its files are those its Filter chooses from the repository's files, or
   /// from ManualFileBaseList when that holds any. MediaFileIndex keeps it current through
   /// Consider, Reconsider and IsUsing, and rebuilds it with RefreshPlaylists after bulk changes.
   /// A playlist whose filter is not valid holds no files.
   /// </summary>
   public class AutoElementsPlaylist : MediaFilePlaylist, INotifyPropertyChanged, IDeepClonable<AutoElementsPlaylist>
   {
      private ObservableCollection<MediaFile> files;

      public AutoElementsPlaylist()
      {
         files = new ObservableCollection<MediaFile>();
         ManualFileBaseList = new ObservableCollection<MediaFile>();
         Filter = new FilterContainer(true);
      }

      public event PropertyChangedEventHandler PropertyChanged;

      /// <summary>
      /// While true, RefreshPlaylists does nothing and MediaFileIndex does not adapt the playlists
      /// to single changes; whoever sets it calls RefreshPlaylists after setting it back.
      /// </summary>
      public static bool SuppressRefresh { get; set; }

      /// <summary>
      /// Rebuilds the hard-coded playlists and the repository's own smart playlists from the
      /// repository's files. The hard-coded ones are taken from HardcodedPlaylists itself, since
      /// MediaFileIndex.Load refreshes before ApplyHardcodedPlaylists can list them in the index.
      /// </summary>
      public static void RefreshPlaylists()
      {
         if (SuppressRefresh || MediaFileRepository == null)
         {
            return;
         }

         var hardcoded = new[] { HardcodedPlaylists.Everything, HardcodedPlaylists.Movies, HardcodedPlaylists.Series, HardcodedPlaylists.Clips, HardcodedPlaylists.Undefined };
         foreach (AutoElementsPlaylist playlist in hardcoded.Concat(MediaFileRepository.DynamicPlaylists))
         {
            playlist.Refresh();
         }
      }

      /// <summary>
      /// Replaced as a whole by Refresh, which raises PropertyChanged("Files").
      /// </summary>
      [XmlIgnore]
      public ObservableCollection<MediaFile> Files
      {
         get { return files; }
         private set
         {
            files = value;
            OnPropertyChanged("Files");
         }
      }

      [XmlIgnore]
      public ObservableCollection<MediaFile> ManualFileBaseList { get; private set; }

      /// <summary>
      /// ManualFileBaseList as stored in the index, by the Ids of the files.
      /// </summary>
      [XmlArray("ManualFileBase")]
      [XmlArrayItem("Id")]
      public Guid[] ManualFileBaseIds
      {
         get { return MediaFileGuidSerializer.ToGuids(ManualFileBaseList); }
         set { MediaFileGuidSerializer.Resolve(value, ManualFileBaseList); }
      }

      public FilterContainer Filter { get; set; }

      public bool IsPatternValid
      {
         get { return Filter.IsValid; }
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

      private IEnumerable<MediaFile> BaseList
      {
         get
         {
            if (ManualFileBaseList.Count > 0)
            {
               return ManualFileBaseList;
            }
            return MediaFileRepository == null ? Enumerable.Empty<MediaFile>() : MediaFileRepository.AllFiles;
         }
      }

      /// <summary>
      /// Chooses the files anew.
      /// </summary>
      public void Refresh()
      {
         Files = new ObservableCollection<MediaFile>(IsPatternValid ? BaseList.Where(Filter.IsMatch) : Enumerable.Empty<MediaFile>());
      }

      /// <summary>
      /// Adds those of the files newly added to the repository that the filter chooses.
      /// </summary>
      public void Consider(IList newItems)
      {
         if (!IsPatternValid)
         {
            return;
         }

         foreach (MediaFile file in newItems)
         {
            if (!Files.Contains(file) && IsInBase(file) && Filter.IsMatch(file))
            {
               Files.Add(file);
            }
         }
      }

      /// <summary>
      /// Adds or removes a file whose data changed, as the filter now decides.
      /// </summary>
      public void Reconsider(MediaFile file)
      {
         bool belongs = IsPatternValid && IsInBase(file) && Filter.IsMatch(file);
         if (belongs && !Files.Contains(file))
         {
            Files.Add(file);
         }
         else if (!belongs)
         {
            Files.Remove(file);
         }
      }

      /// <summary>
      /// Whether a change of the MediaFile property can change which files the playlist holds.
      /// </summary>
      public bool IsUsing(string propertyName)
      {
         return Filter.IsUsing(propertyName);
      }

      public AutoElementsPlaylist DeepClone()
      {
         return new AutoElementsPlaylist
         {
            Name = Name,
            View = View,
            Filter = Filter.DeepClone(),
            files = new ObservableCollection<MediaFile>(files),
            ManualFileBaseList = new ObservableCollection<MediaFile>(ManualFileBaseList)
         };
      }

      protected virtual void OnPropertyChanged(string propertyName)
      {
         PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
      }

      private bool IsInBase(MediaFile file)
      {
         return ManualFileBaseList.Count == 0 || ManualFileBaseList.Contains(file);
      }
   }
}
