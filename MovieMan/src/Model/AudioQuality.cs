/*
 * Describes a speaker layout as four counts: front, side, rear and subwoofer. The static presets
 * fill those counts. CompareTo orders layouts by TotalSpeakers alone, while Equals and GetHashCode
 * compare all four counts. Score maps the total onto 0 to 1, and ToString uses the short form.
 */
using System;
namespace MovieMan.Model
{
	public class AudioQuality : IComparable<AudioQuality>
	{
		private int frontSpeakers;
		private int rearSpeakers;
		private int sideSpeakers;
		private int subwoofers;
		/// <summary>
		/// Each preset getter builds a new instance, so a caller may change the returned counts
		/// without affecting later reads of the preset.
		/// </summary>
		public static AudioQuality Mono
		{
			get
			{
				return new AudioQuality
				{
					FrontSpeakers = 1
				};
			}
		}
		public static AudioQuality Stereo
		{
			get
			{
				return new AudioQuality
				{
					FrontSpeakers = 2
				};
			}
		}
		public static AudioQuality StereoBass
		{
			get
			{
				return new AudioQuality
				{
					FrontSpeakers = 2,
					Subwoofers = 1
				};
			}
		}
		public static AudioQuality FiveDotOne
		{
			get
			{
				return new AudioQuality
				{
					FrontSpeakers = 2,
					SideSpeakers = 2,
					Subwoofers = 1
				};
			}
		}
		public static AudioQuality SevenDotOne
		{
			get
			{
				return new AudioQuality
				{
					FrontSpeakers = 2,
					SideSpeakers = 2,
					RearSpeakers = 2,
					Subwoofers = 1
				};
			}
		}
		[MediaData]
		public int FrontSpeakers
		{
			get
			{
				return this.frontSpeakers;
			}
			set
			{
				this.frontSpeakers = value;
			}
		}
		[MediaData]
		public int RearSpeakers
		{
			get
			{
				return this.rearSpeakers;
			}
			set
			{
				this.rearSpeakers = value;
			}
		}
		[MediaData]
		public int SideSpeakers
		{
			get
			{
				return this.sideSpeakers;
			}
			set
			{
				this.sideSpeakers = value;
			}
		}
		[MediaData]
		public int Subwoofers
		{
			get
			{
				return this.subwoofers;
			}
			set
			{
				this.subwoofers = value;
			}
		}
		[MediaData]
		public int TotalSpeakers
		{
			get
			{
				// Subwoofers count toward the total; SevenDotOne gives 2+2+2+1 = 7.
				return this.FrontSpeakers + this.RearSpeakers + this.SideSpeakers + this.Subwoofers;
			}
		}
		public AudioQuality()
		{
			this.FrontSpeakers = 0;
			this.SideSpeakers = 0;
			this.RearSpeakers = 0;
			this.Subwoofers = 0;
		}
		public string ToLongString()
		{
			// Side comes before rear here; FiveDotOne renders as "(F:2 S:2 R:0).1".
			return string.Format("(F:{0} S:{1} R:{2}).{3}", new object[]
			{
				this.FrontSpeakers,
				this.SideSpeakers,
				this.RearSpeakers,
				this.Subwoofers
			});
		}
		public string ToShortString()
		{
			// FiveDotOne gives "5.1" and StereoBass gives "3.1", because the total already
			// includes the subwoofer.
			return string.Format("{0}.{1}", this.TotalSpeakers, this.Subwoofers);
		}
		public int CompareTo(AudioQuality other)
		{
			// StereoBass (2 front, 1 sub) and a layout with 3 front speakers compare as 0,
			// although Equals says they differ.
			return this.TotalSpeakers.CompareTo(other.TotalSpeakers);
		}
		public double Score()
		{
			// Seven speakers reach 1.0, Stereo gives 2/7 ≈ 0.29, and totals above seven are capped
			// at 1.0.
			return Math.Min(this.TotalSpeakers / 7.0, 1.0);
		}
		public override string ToString()
		{
			return this.ToShortString();
		}
		/// <summary>
		/// Equal when every speaker count matches, unlike CompareTo, which looks at the total only.
		/// </summary>
		public override bool Equals(object obj)
		{
			AudioQuality other = obj as AudioQuality;
			return other != null && other.FrontSpeakers == this.FrontSpeakers && other.RearSpeakers == this.RearSpeakers
				&& other.SideSpeakers == this.SideSpeakers && other.Subwoofers == this.Subwoofers;
		}
		public override int GetHashCode()
		{
			// Mixes all four counts that Equals compares, so equal instances always get equal
			// hashes.
			return ((this.FrontSpeakers * 397 ^ this.RearSpeakers) * 397 ^ this.SideSpeakers) * 397 ^ this.Subwoofers;
		}
	}
}
