using System;
using System.Globalization;
using System.Text.RegularExpressions;
using MovieMan.Model;
using MovieMan.Model.Extern;
using MovieMan.Model.Updater.Analyze;

namespace MovieMan.Updater.Analyze
{
    /// <summary>
    /// Reads a media file's technical data with the MediaInfo library into a MediaInfoResult and
    /// applies it to the file's record: video codec and format, size, frame rate, duration,
    /// overall bitrate and the audio streams with language and speaker layout.
    /// </summary>
    public class AnalyzeConverter
    {
        private static readonly Regex LeadingNumber = new Regex(@"^\s*\d+(\.\d+)?");

        private readonly MediaFile file;

        public AnalyzeConverter(MediaFile file)
        {
            this.file = file;
        }

        /// <summary>
        /// Analyses the file and overwrites the record's technical fields, see MediaInfoResult.Apply.
        /// Throws when the file cannot be read, and DllNotFoundException without the MediaInfo
        /// library; the record then stays as it was.
        /// </summary>
        public void Convert()
        {
            using (MediaInfo info = new MediaInfo())
            {
                if (!info.Open(file.File))
                {
                    throw new InvalidOperationException("MediaInfo cannot read " + file.File);
                }

                // Duration is in milliseconds, bitrates in bit/s, the sampling rate in Hz.
                MediaInfoResult result = new MediaInfoResult
                {
                    Duration = TimeSpan.FromMilliseconds(ParseNumber(info.Get(StreamKind.General, 0, "Duration"))),
                    Bitrate = (int)ParseNumber(info.Get(StreamKind.General, 0, "OverallBitRate")),
                    VideoFormat = info.Get(StreamKind.Video, 0, "Format"),
                    FormatProfile = info.Get(StreamKind.Video, 0, "Format_Profile"),
                    FormatUrl = info.Get(StreamKind.Video, 0, "Format/Url"),
                    VideoCodec = info.Get(StreamKind.Video, 0, "CodecID"),
                    CodecUrl = info.Get(StreamKind.Video, 0, "CodecID/Url"),
                    Width = (int)ParseNumber(info.Get(StreamKind.Video, 0, "Width")),
                    Height = (int)ParseNumber(info.Get(StreamKind.Video, 0, "Height")),
                    Framerate = ParseNumber(info.Get(StreamKind.Video, 0, "FrameRate"))
                };

                int audioCount = info.Count(StreamKind.Audio);
                for (int i = 0; i < audioCount; i++)
                {
                    string format = info.Get(StreamKind.Audio, i, "Format");
                    string profile = info.Get(StreamKind.Audio, i, "Format_Profile");
                    result.AudioStreams.Add(new AudioStream
                    {
                        Codec = format,
                        // The concrete variant where the library names one, e.g. "Layer 3" for
                        // MPEG Audio; otherwise the format again, so LongString shows it once.
                        Format = string.IsNullOrEmpty(profile) ? format : profile,
                        SamplingRate = (int)ParseNumber(info.Get(StreamKind.Audio, i, "SamplingRate")),
                        Language = ToLanguage(info.Get(StreamKind.Audio, i, "Language")),
                        Quality = ToQuality((int)ParseNumber(info.Get(StreamKind.Audio, i, "Channel(s)")),
                                            info.Get(StreamKind.Audio, i, "ChannelPositions"))
                    });
                }

                result.Apply(file);
            }
        }

        /// <summary>
        /// Reads the leading number of a value; some values list more than one, e.g. "48000 /
        /// 24000". Zero when there is none.
        /// </summary>
        private static double ParseNumber(string value)
        {
            Match match = LeadingNumber.Match(value);
            return match.Success ? double.Parse(match.Value, CultureInfo.InvariantCulture) : 0;
        }

        /// <summary>
        /// Maps the library's language code ("de", "en-US", "fre" ...) to the languages the
        /// program knows.
        /// </summary>
        private static MediaLanguage ToLanguage(string code)
        {
            switch (code.Split('-')[0].Trim().ToLowerInvariant())
            {
                case "de":
                case "deu":
                case "ger":
                    return MediaLanguage.German;
                case "en":
                case "eng":
                    return MediaLanguage.English;
                case "fr":
                case "fra":
                case "fre":
                    return MediaLanguage.French;
                default:
                    return MediaLanguage.Unknown;
            }
        }

        /// <summary>
        /// Counts the speakers from the channel positions, e.g. "Front: L C R, Side: L R, LFE" is
        /// three front, two side and one subwoofer. Without positions the channel count picks the
        /// usual layout: 1 mono, 2 stereo, 6 is 5.1, 8 is 7.1, others all front.
        /// </summary>
        private static AudioQuality ToQuality(int channels, string positions)
        {
            if (string.IsNullOrEmpty(positions))
            {
                switch (channels)
                {
                    case 1:
                        return AudioQuality.Mono;
                    case 2:
                        return AudioQuality.Stereo;
                    case 6:
                        return AudioQuality.FiveDotOne;
                    case 8:
                        return AudioQuality.SevenDotOne;
                    default:
                        return new AudioQuality { FrontSpeakers = channels };
                }
            }

            AudioQuality quality = new AudioQuality();
            foreach (string group in positions.Split(','))
            {
                string[] parts = group.Split(':');
                int count = parts[parts.Length - 1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length;
                switch (parts[0].Trim())
                {
                    case "Front":
                        quality.FrontSpeakers += count;
                        break;
                    case "Side":
                        quality.SideSpeakers += count;
                        break;
                    case "Back":
                    case "Rear":
                        quality.RearSpeakers += count;
                        break;
                    default:
                        if (parts[0].Trim().StartsWith("LFE"))
                        {
                            quality.Subwoofers += 1;
                        }
                        break;
                }
            }
            return quality;
        }
    }
}
