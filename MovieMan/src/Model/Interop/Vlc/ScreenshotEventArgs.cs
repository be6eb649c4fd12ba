using System;
using System.Collections.Generic;

namespace MovieMan.Model.Interop.Vlc
{
   /// <summary>
   /// The screenshots VLC took of one media file.
   /// </summary>
   public class ScreenshotEventArgs : EventArgs
   {
      public ScreenshotEventArgs(MediaFile file, IEnumerable<string> screenshots)
      {
         File = file;
         Screenshots = screenshots;
      }

      public MediaFile File { get; private set; }

      public IEnumerable<string> Screenshots { get; private set; }
   }
}
