/*
 * Reads a cached full-record XML file into a Series and a jagged array of episodes, indexed first
 * by season and then by episode number minus one. Instances are made only through
 * FromCachedSeries, and they parse during construction, so a parser that exists has already been
 * filled. SeriesWebsearcherWorker keeps these parsers in its static cache and looks up episodes
 * through Episodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace MovieMan.Model.Updater.Thetvdb
{
    public class ThetvdbCachedSeriesParser
    {
        private readonly string seriesRecord;
        private readonly string banners;
        private Series series;
        private XmlEpisode[][] episodes;

        private ThetvdbCachedSeriesParser(string seriesRecord, string banners)
        {
            this.seriesRecord = seriesRecord;
            this.banners = banners;
            Initialize();
        }

        public Series Series
        {
            get
            {
                return series;
            }
            set
            {
                series = value;
            }
        }

        public XmlEpisode[][] Episodes
        {
            get
            {
                return episodes;
            }
            set
            {
                episodes = value;
            }
        }

        public static ThetvdbCachedSeriesParser FromCachedSeries(ThetvdbCachedSeries series)
        {
            return new ThetvdbCachedSeriesParser(series.RecordFile, series.BannersFile);
        }

        private void Initialize()
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            // Load with a string argument reads from that path, here the cached record file.
            document.Load(seriesRecord);

            ThetvdbSeriesParser seriesParser = new ThetvdbSeriesParser();
            // The root's first child is taken as the series element; the cast throws if that child
            // is not an element.
            Series = seriesParser.Parse((XmlElement)document.DocumentElement.FirstChild);

            List<XmlEpisode> episodesList = new List<XmlEpisode>();
            // The loop starts at 1 to skip the series element, and reads every later child as an
            // episode.
            for (int i = 1; i < document.DocumentElement.ChildNodes.Count; i++)
            {
                episodesList.Add(XmlEpisode.FromXml((XmlElement)document.DocumentElement.ChildNodes[i]));
            }

            // A record without episodes, such as a newly announced series, gives no seasons.
            int maxSeason = episodesList.Count == 0 ? -1 : episodesList.Max(x => x.SeasonNumber);
            // Example: episodes S1E1, S1E3 and S2E2 give maxSeason 2 and maxEpisodes [0, 3, 2]. Season 0
            // gets an empty array, and Episodes[1][1] stays null.
            int[] maxEpisodes = new int[maxSeason + 1];
            foreach (XmlEpisode xmlEpisode in episodesList)
            {
                maxEpisodes[xmlEpisode.SeasonNumber] = Math.Max(maxEpisodes[xmlEpisode.SeasonNumber], xmlEpisode.EpisodeNumber);
            }

            Episodes = new XmlEpisode[maxSeason + 1][];
            for (int i = 0; i < Episodes.Length; i++)
            {
                Episodes[i] = new XmlEpisode[maxEpisodes[i]];
            }

            // Each episode goes into slot EpisodeNumber - 1. When two episodes share a season and
            // number, the later one in the file wins.
            foreach (XmlEpisode xmlEpisode in episodesList)
            {
                Episodes[xmlEpisode.SeasonNumber][xmlEpisode.EpisodeNumber - 1] = xmlEpisode;
            }
        }
    }
}
