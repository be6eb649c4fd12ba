using System;

namespace MovieMan.Model
{
   /// <summary>
   /// Asks the listener of SeriesHelper.SeriesRequested for the series with Id; the listener sets
   /// Result.
   /// </summary>
   public class SeriesRequestedEventArgs : EventArgs
   {
      public SeriesRequestedEventArgs(int id)
      {
         Id = id;
      }

      public int Id { get; private set; }

      public Series Result { get; set; }
   }
}
