using System;
using System.Collections.ObjectModel;
using FenraNix.Mvvm;

namespace MovieMan.Model
{
   /// <summary>
   /// A show as TheTVDB describes it. Stored in the index beside the media files; episodes refer
   /// to it by its Id through MediaFile.SeriesId.
   /// </summary>
   public class Series : IDeepClonable<Series>
   {
      public Series()
      {
         Id = -1;
         Rating = double.NaN;
         Actors = new ObservableCollection<string>();
         Genres = new ObservableCollection<string>();
      }

      /// <summary>
      /// TheTVDB id; -1 means none.
      /// </summary>
      public int Id { get; set; }

      public string Name { get; set; }

      public string Certification { get; set; }

      public string ImdbId { get; set; }

      public string NetworkAired { get; set; }

      public string Overview { get; set; }

      public string Runtime { get; set; }

      public string Status { get; set; }

      public DateTime FirstAired { get; set; }

      /// <summary>
      /// NaN when TheTVDB has no rating.
      /// </summary>
      public double Rating { get; set; }

      public int LastUpdate { get; set; }

      public ObservableCollection<string> Actors { get; set; }

      public ObservableCollection<string> Genres { get; set; }

      public string BannerPath { get; set; }

      public string FanartPath { get; set; }

      public string PosterPath { get; set; }

      public string BannerWebPath { get; set; }

      public string FanartWebPath { get; set; }

      public string PosterWebPath { get; set; }

      public Series DeepClone()
      {
         var clone = (Series)MemberwiseClone();
         clone.Actors = new ObservableCollection<string>(Actors);
         clone.Genres = new ObservableCollection<string>(Genres);
         return clone;
      }

      public override string ToString()
      {
         return Name;
      }
   }
}
