namespace MovieMan.Settings
{
   /// <summary>
   /// Where downloaded artwork is stored: in the program's artwork folder or beside the media
   /// file, each either directly or in a subfolder for the item.
   /// </summary>
   public enum ArtworkDownloadBehaviour
   {
      BaseFolder,
      BaseFolderWithSubfolders,
      RelativeFolder,
      RelativeFolderWithSubfolder
   }
}
