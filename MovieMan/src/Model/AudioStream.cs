/*
 * Describes one audio track (codec, format, sampling rate, language and speaker layout) and turns
 * it into display text. It can also copy itself and compare by value. DeepClone, Equals and
 * GetHashCode all cover the same five properties, so a clone compares equal to its source and gets
 * the same hash.
 */
using FenraNix.Mvvm;
using System;

namespace MovieMan.Model
{
   public class AudioStream : IDeepClonable<AudioStream>
   {
      /// <summary>
      /// Strings start empty and Quality starts as a new AudioQuality, so LongString can call
      /// Quality.ToShortString() on a freshly built stream.
      /// </summary>
      public AudioStream()
      {
         SamplingRate = 0;
         Codec = string.Empty;
         Format = string.Empty;
         Language = MediaLanguage.Unknown;
         Quality = new AudioQuality();
      }

      #region Properties

      [MediaData]
      public string Codec { get; set; }

      /// <summary>
      /// Zu angegebenem Format passendes, konkretes Muster
      /// </summary>
      [MediaData]
      public string Format { get; set; }
      
      [MediaData]
      public int SamplingRate { get; set; }

      [MediaData]
      public MediaLanguage Language { get; set; }

      /// <summary>
      /// Channels und Concurrent
      /// </summary>
      [MediaData(typeof(AudioQuality), false)]
      public AudioQuality Quality { get; set; }

      public string LongString
      {
         get
         {
            // The codec is shown once when it matches the format, otherwise as "Codec (Format)",
            // for example "AC3 (AC3-EX)".
            string spec = Codec == Format ? Codec : string.Format("{0} ({1})", Codec, Format);
            return string.Format("{0} {1}, {2} @{3}", Quality.ToShortString(), spec,
               MediaLanguageHelper.ToCode(Language), SamplingRateString);
         }
      }

      public string SamplingRateString
      {
         get
         {
            string[] sr = new[] { "Hz", "kHz", "MHz", "GHz" };
            int i = 0;
            double calc = SamplingRate;
            // The loop divides only while the value is strictly above 1000, so 48000 becomes 48
            // (kHz), while exactly 1000 stays "1000 Hz" and 0 stays "0 Hz".
            while (calc > 1000)
            {
               calc = calc / 1000;
               i++;
            }
            // "0.#" keeps at most one decimal, so 44100 shows as "44.1 kHz".
            return string.Format("{0:0.#} {1}", calc, sr[i]);
         }
      }

      #endregion

      public AudioStream DeepClone()
      {
         return new AudioStream
         {
            Codec = Codec,
            Format = Format,
            Language = Language,
            // A copy of its own, so changing the clone's speakers leaves this stream's alone.
            Quality = Quality == null ? null : new AudioQuality
            {
               FrontSpeakers = Quality.FrontSpeakers,
               RearSpeakers = Quality.RearSpeakers,
               SideSpeakers = Quality.SideSpeakers,
               Subwoofers = Quality.Subwoofers
            },
            SamplingRate = SamplingRate
         };
      }

      #region Equals

      public override bool Equals(object obj) { return Equals(obj as AudioStream); }

      public bool Equals(AudioStream other)
      {
         if (ReferenceEquals(null, other))
         {
            return false;
         }
         if (ReferenceEquals(this, other))
         {
            return true;
         }
         // The static Equals calls accept nulls on either side, and Quality is compared through
         // its own Equals.
         return Equals(other.Codec, Codec)
                && Equals(other.Format, Format)
                && other.SamplingRate == SamplingRate
                && Equals(other.Language, Language)
                && Equals(other.Quality, Quality);
      }

      public override int GetHashCode()
      {
         unchecked
         {
            int result = (Codec != null ? Codec.GetHashCode() : 0);
            result = result*397 ^ (Format != null ? Format.GetHashCode() : 0);
            // Each step multiplies by 397 before XOR-ing in the next field; unchecked lets
            // overflow wrap instead of throwing.
            result = result*397 ^ SamplingRate;
            result = result*397 ^ Language.GetHashCode();
            result = result*397 ^ (Quality != null ? Quality.GetHashCode() : 0);
            return result;
         }
      }

      /// <summary>
      /// Both operators go through object.Equals, which handles null operands before calling the
      /// overridden Equals.
      /// </summary>
      public static bool operator ==(AudioStream left, AudioStream right) { return Equals(left, right); }

      public static bool operator !=(AudioStream left, AudioStream right) { return !Equals(left, right); }

      #endregion
   }
}
