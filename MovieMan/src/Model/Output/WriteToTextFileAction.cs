using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using log4net;
using MovieMan.View;

namespace MovieMan.Model.Output
{
   /// <summary>
   /// Writes a text for each media file, e.g. an NFO file beside each movie or one list of all
   /// selected movies. FileName and Content are templates filled in for each file; "$cover" and
   /// "$fanart" give the artwork chosen by CoverSelection and FanartSelection.
   /// </summary>
   public class WriteToTextFileAction : OutputActionBase
   {
      private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

      /// <summary>
      /// The templates with the list variables ($count, $rootdir) filled in for this run.
      /// </summary>
      private string runContent;
      private string runFileName;

      /// <summary>
      /// The files written or skipped in this run. Policy applies to the first entry for a file;
      /// later entries for it are appended, so several media files can share one list file.
      /// </summary>
      private Dictionary<string, FileExistsBehaviour> runTargets;

      /// <summary>
      /// Gets or sets the text template written for each media file.
      /// </summary>
      public string Content { get; set; }

      /// <summary>
      /// Gets or sets the template of the path of the file to write.
      /// </summary>
      public string FileName { get; set; }

      /// <summary>
      /// Gets or sets the covers "$cover" lists.
      /// </summary>
      public ArtworkSelectionOptions CoverSelection { get; set; }

      /// <summary>
      /// Gets or sets the fanarts "$fanart" lists.
      /// </summary>
      public ArtworkSelectionOptions FanartSelection { get; set; }

      /// <summary>
      /// Gets or sets what happens when the file exists before the run.
      /// </summary>
      public FileWriteManner Policy { get; set; }

      /// <summary>
      /// Tells variable replacement that single inputs are media files.
      /// </summary>
      public override OutputContext Context
      {
         get { return OutputContext.MediaFileList; }
      }

      protected override Dictionary<string, Func<object, string>> AdditionalSingleInputVariableDictionary { get; set; }

      protected override Dictionary<string, Func<IEnumerable<object>, string>> AdditionalMulitInputVariableDictionary { get; set; }

      protected override void EnsureDictionariesInitialized()
      {
         AdditionalMulitInputVariableDictionary = new Dictionary<string, Func<IEnumerable<object>, string>>();
         AdditionalSingleInputVariableDictionary = new Dictionary<string, Func<object, string>>
         {
            { "$cover", input => string.Join(", ", OutputScript.GetArtworkContext(CoverSelection, new[] { (MediaFile)input }, true)) },
            { "$fanart", input => string.Join(", ", OutputScript.GetArtworkContext(FanartSelection, new[] { (MediaFile)input }, false)) }
         };
      }

      /// <summary>
      /// Fills the list variables into both templates once and starts a new set of written files.
      /// </summary>
      protected override bool ProcessGeneralOverride(IEnumerable<object> generalInput, string configuration)
      {
         runContent = ReplaceGeneralInputVariables(generalInput, Content ?? string.Empty);
         runFileName = ReplaceGeneralInputVariables(generalInput, FileName ?? string.Empty);
         runTargets = new Dictionary<string, FileExistsBehaviour>(StringComparer.OrdinalIgnoreCase);
         return true;
      }

      /// <summary>
      /// Writes the media file's text as one entry, ended by a line break. A failed write is
      /// recorded as an error and returns false.
      /// </summary>
      protected override bool ProcessSingleOverride(object singleInput, string configuration)
      {
         string target = ReplaceSingleInputVariables(singleInput, runFileName, Context);
         string text = ReplaceSingleInputVariables(singleInput, runContent, Context) + Environment.NewLine;

         try
         {
            FileExistsBehaviour behaviour;
            if (!runTargets.TryGetValue(target, out behaviour))
            {
               behaviour = File.Exists(target) ? GetBehaviourForExistingFile(target) : FileExistsBehaviour.Overwrite;
            }

            switch (behaviour)
            {
               case FileExistsBehaviour.Overwrite:
                  Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target)));
                  File.WriteAllText(target, text);
                  break;
               case FileExistsBehaviour.Append:
                  File.AppendAllText(target, text);
                  break;
            }

            // A skipped file stays skipped for this run; a written one gets the next entries.
            runTargets[target] = behaviour == FileExistsBehaviour.Skip ? FileExistsBehaviour.Skip : FileExistsBehaviour.Append;
         }
         catch (Exception ex)
         {
            Logger.Error(string.Format("Could not write the text file {0}.", target), ex);
            Errors.Add(string.Format("Could not write the text file {0}:\n{1}", target, ex));
            return false;
         }

         return true;
      }

      /// <summary>
      /// Applies Policy to a file that exists before the run; Prompt asks the user.
      /// </summary>
      private FileExistsBehaviour GetBehaviourForExistingFile(string target)
      {
         switch (Policy)
         {
            case FileWriteManner.Overwrite:
               return FileExistsBehaviour.Overwrite;
            case FileWriteManner.Append:
               return FileExistsBehaviour.Append;
            case FileWriteManner.Skip:
               return FileExistsBehaviour.Skip;
            default:
               return UserPromtHelper.Current.PromptOverwriteFile(target, target, true);
         }
      }
   }
}
