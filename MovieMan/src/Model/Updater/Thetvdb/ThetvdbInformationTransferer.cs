/*
 * Copies one parsed episode into an update item's data. When cover download is on and a banner
 * mirror exists, it also queues a fanart download job for the episode image. The cast lists are
 * appended to, and the other fields are overwritten.
 */
using System;
using System.IO;
using MovieMan.Settings;

namespace MovieMan.Model.Updater.Thetvdb
{
    public class ThetvdbInformationTransferer
    {
        #region ConstructorMethods

        public ThetvdbInformationTransferer()
        {
        }

        #endregion

        #region MiscMethods

        /// <summary>
        /// Called after the season and episode have been checked. Its exceptions, such as one for
        /// an unknown download-location setting, reach the caller.
        /// </summary>
        public void Transport(UpdateItem targetItem, XmlEpisode information, string seriesName)
        {
            targetItem.Data.Cast.Directors.AddRange(information.Directors);
            targetItem.Data.Cast.Guests.AddRange(information.Guests);
            targetItem.Data.Cast.Writers.AddRange(information.Writers);
            targetItem.Data.FilmName = information.EpisodeName;
            targetItem.Data.Episode = information.EpisodeNumber;
            targetItem.Data.Season = information.SeasonNumber;
            targetItem.Data.Released = information.FirstAired;
            targetItem.Data.ThetvdbId = information.Id;
            targetItem.Data.ImdbId = information.ImdbId;
            targetItem.Data.Plot = information.Overview;
            targetItem.Data.ProductionCode = information.ProductionCode;

            double rating = information.Rating;
            // Ratings above 10 are divided by 10 until they fit: 85 becomes 8.5 and 750 becomes
            // 7.5, while 7.5 stays as it is.
            while (rating > 10)
            {
                rating /= 10;
            }
            targetItem.Data.OnlineRating = rating;

            targetItem.Data.SeasonId = information.SeasonId;
            // A null series id keeps the id that was set earlier from the selected search result.
            if (information.SeriesId != null)
            {
                targetItem.Data.SeriesId = information.SeriesId;
            }

            // Without a banner mirror the episode image has no address, so no job is queued.
            ThetvdbMirror mirror = ThetvdbMirrorProvider.Current.GetMirror(ThetvdbMirrorType.Banner);
            if (targetItem.IsCoverDownloadEnabled && mirror != null)
            {
                // The file name joins the series name and the episode name with an underscore, as
                // in Show_Pilot; without an episode name, the item's file name is used.
                string fileName = string.Format("{0}_{1}", seriesName,
                    string.IsNullOrEmpty(information.EpisodeName) 
                    ? targetItem.Data.FileName
                    : information.EpisodeName);

                // The action adds the path it receives to the fanart list and makes it the
                // favourite, because right after the add its index is Count - 1.
                Action<string> action = path =>
                {
                    targetItem.Data.FanartPaths.Add(path);
                    targetItem.Data.FavouriteFanart = targetItem.Data.FanartPaths.Count - 1;
                };

                string url = ThetvdbConstants.ImagePathFront.Replace("<mirrorpath>", mirror.Path);
                url += information.ImagePath;
                string folder;
                // The setting picks either the artwork base folder or the item's own folder, each
                // with or without a Backdrops subfolder; any other value throws.
                switch (ProgramSettings.Current.ImageDownloadLocationBehaviour)
                {
                    case ArtworkDownloadBehaviour.BaseFolder:
                        folder = ReadonlyData.Data.ArtworkDirectory;
                        break;
                    case ArtworkDownloadBehaviour.BaseFolderWithSubfolders:
                        folder = Path.Combine(ReadonlyData.Data.ArtworkDirectory, "Backdrops");
                        break;
                    case ArtworkDownloadBehaviour.RelativeFolder:
                        folder = targetItem.Data.FileFolderPath;
                        break;
                    case ArtworkDownloadBehaviour.RelativeFolderWithSubfolder:
                        folder = Path.Combine(targetItem.Data.FileFolderPath, "Backdrops");
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                targetItem.Images.Add(new ImageUriJob
                {
                    Action = action,
                    Folder = folder,
                    FileName = fileName,
                    Url = url,
                    JobKind = JobKind.Fanart
                });

                targetItem.IsCoverDownloadDone = true;
            }
        }

        #endregion
    }
}
