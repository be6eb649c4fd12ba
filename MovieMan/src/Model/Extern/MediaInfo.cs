using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MovieMan.Model.Extern
{
   /// <summary>
   /// The kinds of stream the MediaInfo library reports, in the library's numbering.
   /// </summary>
   public enum StreamKind
   {
      General,
      Video,
      Audio,
      Text,
      Other,
      Image,
      Menu
   }

   /// <summary>
   /// A small binding of the native MediaInfo library (MediaInfo.dll beside the program on
   /// Windows; under Mono the program's config maps it to libmediainfo.so.0). It uses the
   /// library's MediaInfoA_* entry points, which take and give char strings on every platform,
   /// with the library set to UTF-8, so paths and values pass the same way everywhere.
   /// </summary>
   public sealed class MediaInfo : IDisposable
   {
      private const string Library = "MediaInfo.dll";

      /// <summary>
      /// MediaInfo's Info_Text: the value itself rather than the parameter's name or help.
      /// </summary>
      private const int InfoText = 1;

      /// <summary>
      /// MediaInfo's Info_Name: the parameter is looked up by name.
      /// </summary>
      private const int InfoName = 0;

      private IntPtr handle;

      public MediaInfo()
      {
         handle = MediaInfoA_New();
         MediaInfoA_Option(handle, ToUtf8("CharSet"), ToUtf8("UTF-8"));
      }

      /// <summary>
      /// Opens a file for reading its data. False when the library cannot read it.
      /// </summary>
      public bool Open(string fileName)
      {
         return MediaInfoA_Open(handle, ToUtf8(fileName)) != UIntPtr.Zero;
      }

      /// <summary>
      /// Gets one value, e.g. Get(StreamKind.Video, 0, "Width"). Empty when the stream or value
      /// does not exist.
      /// </summary>
      public string Get(StreamKind streamKind, int streamNumber, string parameter)
      {
         IntPtr value = MediaInfoA_Get(handle, (int)streamKind, (UIntPtr)streamNumber, ToUtf8(parameter), InfoText, InfoName);
         return FromUtf8(value);
      }

      /// <summary>
      /// Gets how many streams of a kind the open file has.
      /// </summary>
      public int Count(StreamKind streamKind)
      {
         // A stream number of -1 (size_t's maximum) asks for the number of streams.
         return (int)MediaInfoA_Count_Get(handle, (int)streamKind, new IntPtr(-1)).ToUInt32();
      }

      public void Dispose()
      {
         if (handle != IntPtr.Zero)
         {
            MediaInfoA_Close(handle);
            MediaInfoA_Delete(handle);
            handle = IntPtr.Zero;
         }
      }

      private static byte[] ToUtf8(string value)
      {
         return Encoding.UTF8.GetBytes(value + "\0");
      }

      private static string FromUtf8(IntPtr value)
      {
         if (value == IntPtr.Zero)
         {
            return string.Empty;
         }
         int length = 0;
         while (Marshal.ReadByte(value, length) != 0)
         {
            length++;
         }
         byte[] bytes = new byte[length];
         Marshal.Copy(value, bytes, 0, length);
         return Encoding.UTF8.GetString(bytes);
      }

      [DllImport(Library)]
      private static extern IntPtr MediaInfoA_New();

      [DllImport(Library)]
      private static extern void MediaInfoA_Delete(IntPtr handle);

      [DllImport(Library)]
      private static extern IntPtr MediaInfoA_Option(IntPtr handle, byte[] option, byte[] value);

      [DllImport(Library)]
      private static extern UIntPtr MediaInfoA_Open(IntPtr handle, byte[] fileName);

      [DllImport(Library)]
      private static extern void MediaInfoA_Close(IntPtr handle);

      [DllImport(Library)]
      private static extern IntPtr MediaInfoA_Get(IntPtr handle, int streamKind, UIntPtr streamNumber, byte[] parameter, int infoKind, int searchKind);

      [DllImport(Library)]
      private static extern UIntPtr MediaInfoA_Count_Get(IntPtr handle, int streamKind, IntPtr streamNumber);
   }
}
