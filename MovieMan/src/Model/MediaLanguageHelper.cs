/*
 * Maps each MediaLanguage to a short upper-case code, with Unknown giving "UND"; any other enum
 * value throws ArgumentOutOfRangeException.
 */
namespace MovieMan.Model
{
	using System;

	public class MediaLanguageHelper
	{
		public static string ToCode(MediaLanguage value)
		{
			switch (value)
			{
				case MediaLanguage.Unknown:
					return "UND";
				case MediaLanguage.German:
					return "DE";
				case MediaLanguage.English:
					return "EN";
				case MediaLanguage.French:
					return "FR";
				default:
					throw new ArgumentOutOfRangeException("value");
			}
		}
	}
}
