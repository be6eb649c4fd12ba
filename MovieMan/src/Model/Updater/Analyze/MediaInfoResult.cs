/*
 * Holds the video and audio details gathered for one media file and copies them onto a MediaFile
 * through Apply. A fresh instance starts with an empty audio stream list and default values
 * everywhere else. Callers set the properties, then call Apply to write every value across in one
 * step.
 */
using System;
using System.Collections.Generic;

namespace MovieMan.Model.Updater.Analyze
{
    public class MediaInfoResult
    {
        #region Fields

        private List<AudioStream> audioStreams;

        private int bitrate;

        private string codecUrl;

        private TimeSpan duration;

        private string formatProfile;

        private string formatUrl;

        private double framerate;

        private int height;

        private string videoCodec;

        private string videoFormat;

        private int width;

        #endregion Fields

        #region Constructors

        public MediaInfoResult()
        {
            // Starting with an empty list lets callers add streams without a null check, unless
            // the setter later replaces the list with null.
            AudioStreams = new List<AudioStream>();
        }

        #endregion Constructors

        #region Properties

        public List<AudioStream> AudioStreams
        {
            get { return audioStreams; }
            set { audioStreams = value; }
        }

        public int Bitrate
        {
            get { return bitrate; }
            set { bitrate = value; }
        }

        public string CodecUrl
        {
            get { return codecUrl; }
            set { codecUrl = value; }
        }

        public TimeSpan Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        public string FormatProfile
        {
            get { return formatProfile; }
            set { formatProfile = value; }
        }

        public string FormatUrl
        {
            get { return formatUrl; }
            set { formatUrl = value; }
        }

        public double Framerate
        {
            get { return framerate; }
            set { framerate = value; }
        }

        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        public string VideoCodec
        {
            get { return videoCodec; }
            set { videoCodec = value; }
        }

        public string VideoFormat
        {
            get { return videoFormat; }
            set { videoFormat = value; }
        }

        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Overwrites every listed property on data, including ones this result never filled, so
        /// unset values reach the target as defaults: zero Width, Height and Bitrate, a zero
        /// Duration and null strings. A null data throws on the first assignment.
        /// </summary>
        public void Apply(MediaFile data)
        {
            // Passes this list object itself, not a new list.
            data.AudioStreams = AudioStreams;
            data.Bitrate = Bitrate;
            data.Duration = Duration;
            data.CodecUrl = CodecUrl;
            data.FormatProfile = FormatProfile;
            data.FormatUrl = FormatUrl;
            // The local Framerate feeds the target's differently cased FrameRate.
            data.FrameRate = Framerate;
            data.Height = Height;
            data.VideoCodec = VideoCodec;
            data.VideoFormat = VideoFormat;
            data.Width = Width;
        }

        #endregion Methods
    }
}
