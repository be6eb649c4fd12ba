using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace MovieMan.Model.Interop
{
   /// <summary>
   /// Asks Windows' Restart Manager (rstrtmgr.dll) which running programs hold files open.
   /// </summary>
   public static class RestartManager
   {
      private const int ErrorMoreData = 234;
      private const int RmMaxAppName = 255;
      private const int RmMaxServiceName = 63;
      private const int RmSessionKeyLength = 32;

      /// <summary>
      /// Gets the media files that running programs hold open, by program name. Files that do
      /// not exist are skipped, and a file open in two programs is listed under both.
      /// </summary>
      public static Dictionary<string, List<MediaFile>> GetOpenedFiles(IEnumerable<MediaFile> files)
      {
         var opened = new Dictionary<string, List<MediaFile>>();
         List<MediaFile> existingFiles = files.Where(x => File.Exists(x.File)).ToList();

         // One query over all files answers the usual case, nothing open, in a single session;
         // only then is each file asked for on its own, to know which program holds which.
         if (existingFiles.Count == 0 || GetProgramNames(existingFiles.Select(x => x.File)).Count == 0)
            return opened;

         foreach (MediaFile file in existingFiles)
         {
            foreach (string program in GetProgramNames(new[] { file.File }))
            {
               if (!opened.ContainsKey(program))
                  opened.Add(program, new List<MediaFile>());

               opened[program].Add(file);
            }
         }

         return opened;
      }

      /// <summary>
      /// Gets the names of the programs that hold any of the files open.
      /// </summary>
      /// <exception cref="Win32Exception">The Restart Manager reported an error.</exception>
      public static List<string> GetProgramNames(IEnumerable<string> paths)
      {
         uint session;
         int error = RmStartSession(out session, 0, new StringBuilder(RmSessionKeyLength + 1));
         if (error != 0)
            throw new Win32Exception(error);

         try
         {
            string[] resources = paths.ToArray();
            error = RmRegisterResources(session, (uint)resources.Length, resources, 0, null, 0, null);
            if (error != 0)
               throw new Win32Exception(error);

            uint needed;
            uint count = 0;
            uint rebootReasons = 0;
            RmProcessInfo[] processes = null;
            error = RmGetList(session, out needed, ref count, processes, ref rebootReasons);
            // The list may grow between two calls, so it is asked for until it fits.
            while (error == ErrorMoreData)
            {
               processes = new RmProcessInfo[needed];
               count = needed;
               error = RmGetList(session, out needed, ref count, processes, ref rebootReasons);
            }
            if (error != 0)
               throw new Win32Exception(error);

            var names = new List<string>();
            for (int i = 0; i < count; i++)
            {
               names.Add(GetProgramName(processes[i]));
            }
            return names.Distinct().ToList();
         }
         finally
         {
            RmEndSession(session);
         }
      }

      /// <summary>
      /// The application name the Restart Manager reports, else the process name, else the id of
      /// a process that has ended meanwhile.
      /// </summary>
      private static string GetProgramName(RmProcessInfo process)
      {
         if (!string.IsNullOrEmpty(process.AppName))
            return process.AppName;

         try
         {
            return Process.GetProcessById(process.Process.ProcessId).ProcessName;
         }
         catch (Exception e) when (e is ArgumentException || e is InvalidOperationException)
         {
            return string.Format("Process {0}", process.Process.ProcessId);
         }
      }

      [StructLayout(LayoutKind.Sequential)]
      private struct RmUniqueProcess
      {
         public int ProcessId;
         public System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
      }

      [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
      private struct RmProcessInfo
      {
         public RmUniqueProcess Process;

         [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RmMaxAppName + 1)]
         public string AppName;

         [MarshalAs(UnmanagedType.ByValTStr, SizeConst = RmMaxServiceName + 1)]
         public string ServiceShortName;

         public int ApplicationType;
         public uint AppStatus;
         public uint TerminalServicesSessionId;

         [MarshalAs(UnmanagedType.Bool)]
         public bool Restartable;
      }

      [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
      private static extern int RmStartSession(out uint sessionHandle, int sessionFlags, StringBuilder sessionKey);

      [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
      private static extern int RmRegisterResources(uint sessionHandle, uint fileCount, string[] fileNames, uint applicationCount, RmUniqueProcess[] applications, uint serviceCount, string[] serviceNames);

      [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
      private static extern int RmGetList(uint sessionHandle, out uint processInfoNeeded, ref uint processInfoCount, [In, Out] RmProcessInfo[] affectedApps, ref uint rebootReasons);

      [DllImport("rstrtmgr.dll")]
      private static extern int RmEndSession(uint sessionHandle);
   }
}
