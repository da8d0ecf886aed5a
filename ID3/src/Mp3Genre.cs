/*
 * Maps ID3 genre numbers to genre names and back. A fixed list of "number=name" entries is parsed
 * once into a static dictionary by GetStyles, and every lookup reuses it. GetStyleTextByValue
 * pulls the digits out of a stored genre value and looks them up. GetStyleIndexByText turns a
 * known name into the parenthesised number form. Both hand back their input when nothing matches,
 * so free-text genres pass through unchanged.
 */
using System;
using System.Collections.Generic;

namespace ID3
{
	public static class Mp3Genre
	{
		/// <summary>
		/// Looks for an exact, case-sensitive name match and returns its number in parentheses,
		/// e.g. "Rock" gives "(17)". A name that is not in the table, such as "rock", comes back
		/// unchanged.
		/// </summary>
		public static string GetStyleIndexByText(string text)
		{
			string result;
			foreach (KeyValuePair<int, string> kvp in GetStyles())
			{
				if (kvp.Value == text)
				{
					result = string.Format("({0})", kvp.Key.ToString());
					return result;
				}
			}
			result = text;
			return result;
		}

		/// <summary>
		/// Returns the name for a known number, or an empty string for any number outside the
		/// table, e.g. 200 or -1.
		/// </summary>
		public static string GetStyleTextByIndex(int index)
		{
			string result;
			if (GetStyles().ContainsKey(index))
			{
				result = GetStyles()[index];
			}
			else
			{
				result = string.Empty;
			}
			return result;
		}

		/// <summary>
		/// Turns a stored genre value into a name. "(17)" gives "Rock", and text with no digits,
		/// such as "Rock", comes back as given because ParseStyleIndex returns -1. A value whose
		/// digits name no entry, e.g. "(200)", yields an empty string.
		/// </summary>
		public static string GetStyleTextByValue(string value)
		{
			int num = Mp3Genre.ParseStyleIndex(value);
			string result;
			if (num == -1)
			{
				result = value;
			}
			else
			{
				result = Mp3Genre.GetStyleTextByIndex(num);
			}
			return result;
		}

		/// <summary>
		/// Returns a new array of genre names on each call. It is a separate literal and is not
		/// built from GetStyleEntries, so an edit to one list does not reach the other.
		/// </summary>
		public static string[] GetStyleTexts()
		{
			return new string[]
			{
				"Blues",
				"ClassicRock",
				"Country",
				"Dance",
				"Disco",
				"Funk",
				"Grunge",
				"Hip-Hop",
				"Jazz",
				"Metal",
				"NewAge",
				"Oldies",
				"Other",
				"Pop",
				"R&B",
				"Rap",
				"Reggae",
				"Rock",
				"Techno",
				"Industrial",
				"Alternative",
				"Ska",
				"DeathMetal",
				"Pranks",
				"Soundtrack",
				"Euro-Techno",
				"Ambient",
				"Trip-Hop",
				"Vocal",
				"Jazz+Funk",
				"Fusion",
				"Trance",
				"Classical",
				"Instrumental",
				"Acid",
				"House",
				"Game",
				"SoundClip",
				"Gospel",
				"Noise",
				"AlternRock",
				"Bass",
				"Soul",
				"Punk",
				"Space",
				"Meditative",
				"InstrumentalPop",
				"InstrumentalRock",
				"Ethnic",
				"Gothic",
				"Darkwave",
				"Techno-Industrial",
				"Electronic",
				"Pop-Folk",
				"Eurodance",
				"Dream",
				"SouthernRock",
				"Comedy",
				"Cult",
				"Gangsta",
				"Top40",
				"ChristianRap",
				"Pop/Funk",
				"Jungle",
				"NativeAmerican",
				"Cabaret",
				"NewWave",
				"Psychadelic",
				"Rave",
				"Showtunes",
				"Trailer",
				"Lo-Fi",
				"Tribal",
				"AcidPunk",
				"AcidJazz",
				"Polka",
				"Retro",
				"Musical",
				"Rock&Roll",
				"HardRock",
				"Folk",
				"Folk-Rock",
				"NationalFolk",
				"Swing",
				"FastFusion",
				"Bebob",
				"Latin",
				"Revival",
				"Celtic",
				"Bluegrass",
				"Avantgarde",
				"GothicRock",
				"ProgessiveRock",
				"PsychedelicRock",
				"SymphonicRock",
				"SlowRock",
				"BigBand",
				"Chorus",
				"EasyListening",
				"Acoustic",
				"Humour",
				"Speech",
				"Chanson",
				"Opera",
				"ChamberMusic",
				"Sonata",
				"Symphony",
				"BootyBass",
				"Primus",
				"PornGroove",
				"Satire",
				"SlowJam",
				"Club",
				"Tango",
				"Samba",
				"Folklore",
				"Ballad",
				"PowerBallad",
				"RhythmicSoul",
				"Freestyle",
				"Duet",
				"PunkRock",
				"DrumSolo",
				"Acapella",
				"Euro-House",
				"DanceHall",
				"Goa",
				"Drum&Bass",
				"Club-House",
				"Hardcore",
				"Terror",
				"Indie",
				"BritPop",
				"Negerpunk",
				"PolskPunk",
				"Beat",
				"ChristianGangstaRap",
				"HeavyMetal",
				"BlackMetal",
				"Crossover",
				"ContemporaryChristian",
				"ChristianRock",
				"Merengue",
				"Salsa",
				"TrashMetal",
				"Anime",
				"JPop",
				"Synthpop"
			};
		}

		/// <summary>
		/// Builds the number-to-name dictionary on the first call and caches it in styles; every
		/// later call returns that same instance.
		/// </summary>
		private static Dictionary<int, string> GetStyles()
		{
			if (Mp3Genre.styles == null)
			{
				Mp3Genre.styles = new Dictionary<int, string>();
				foreach (string text in Mp3Genre.GetStyleEntries())
				{
					// Each entry is split on '='. An entry that has no name part after the split
					// is skipped, and only the second part is kept, so a name containing '=' would
					// be cut at it.
					string[] array = text.Split(new char[]
					{
						'='
					}, StringSplitOptions.RemoveEmptyEntries);
					if (array.Length > 1)
					{
						// Convert.ToInt32 throws on a non-numeric key, so every entry must begin
						// with a number.
						int num = Convert.ToInt32(array[0].Trim());
						string value = array[1];
						// If a number appears twice, the first entry keeps it and later ones are
						// ignored.
						if (!Mp3Genre.styles.ContainsKey(num))
						{
							Mp3Genre.styles.Add(num, value);
						}
					}
				}
			}
			return Mp3Genre.styles;
		}

		/// <summary>
		/// Collects every decimal digit in the value, wherever it stands, and reads them together
		/// as one number. "(17)" and "17" both give 17, and so does "(1)(7)". Null, empty or
		/// digit-free text returns -1.
		/// </summary>
		private static int ParseStyleIndex(string value)
		{
			int result;
			if (!string.IsNullOrEmpty(value))
			{
				string text = string.Empty;
				char[] array = value.ToCharArray();
				for (int i = 0; i < array.Length; i++)
				{
					char c = array[i];
					if (c >= '0' && c <= '9')
					{
						text += c.ToString();
					}
				}
				// One to three digits are accepted, so results stay within 0 to 999. Four or more
				// digits, e.g. "2004", count as no index and give -1.
				if (text.Length > 0 && text.Length <= 3)
				{
					result = Convert.ToInt32(text);
					return result;
				}
			}
			result = -1;
			return result;
		}

		/// <summary>
		/// Source table in "number=name" form, read only by GetStyles; the keys run from 0 to 147
		/// with no gaps.
		/// </summary>
		private static string[] GetStyleEntries()
		{
			return new string[]
			{
				"0=Blues",
				"1=ClassicRock",
				"2=Country",
				"3=Dance",
				"4=Disco",
				"5=Funk",
				"6=Grunge",
				"7=Hip-Hop",
				"8=Jazz",
				"9=Metal",
				"10=NewAge",
				"11=Oldies",
				"12=Other",
				"13=Pop",
				"14=R&B",
				"15=Rap",
				"16=Reggae",
				"17=Rock",
				"18=Techno",
				"19=Industrial",
				"20=Alternative",
				"21=Ska",
				"22=DeathMetal",
				"23=Pranks",
				"24=Soundtrack",
				"25=Euro-Techno",
				"26=Ambient",
				"27=Trip-Hop",
				"28=Vocal",
				"29=Jazz+Funk",
				"30=Fusion",
				"31=Trance",
				"32=Classical",
				"33=Instrumental",
				"34=Acid",
				"35=House",
				"36=Game",
				"37=SoundClip",
				"38=Gospel",
				"39=Noise",
				"40=AlternRock",
				"41=Bass",
				"42=Soul",
				"43=Punk",
				"44=Space",
				"45=Meditative",
				"46=InstrumentalPop",
				"47=InstrumentalRock",
				"48=Ethnic",
				"49=Gothic",
				"50=Darkwave",
				"51=Techno-Industrial",
				"52=Electronic",
				"53=Pop-Folk",
				"54=Eurodance",
				"55=Dream",
				"56=SouthernRock",
				"57=Comedy",
				"58=Cult",
				"59=Gangsta",
				"60=Top40",
				"61=ChristianRap",
				"62=Pop/Funk",
				"63=Jungle",
				"64=NativeAmerican",
				"65=Cabaret",
				"66=NewWave",
				"67=Psychadelic",
				"68=Rave",
				"69=Showtunes",
				"70=Trailer",
				"71=Lo-Fi",
				"72=Tribal",
				"73=AcidPunk",
				"74=AcidJazz",
				"75=Polka",
				"76=Retro",
				"77=Musical",
				"78=Rock&Roll",
				"79=HardRock",
				"80=Folk",
				"81=Folk-Rock",
				"82=NationalFolk",
				"83=Swing",
				"84=FastFusion",
				"85=Bebob",
				"86=Latin",
				"87=Revival",
				"88=Celtic",
				"89=Bluegrass",
				"90=Avantgarde",
				"91=GothicRock",
				"92=ProgessiveRock",
				"93=PsychedelicRock",
				"94=SymphonicRock",
				"95=SlowRock",
				"96=BigBand",
				"97=Chorus",
				"98=EasyListening",
				"99=Acoustic",
				"100=Humour",
				"101=Speech",
				"102=Chanson",
				"103=Opera",
				"104=ChamberMusic",
				"105=Sonata",
				"106=Symphony",
				"107=BootyBass",
				"108=Primus",
				"109=PornGroove",
				"110=Satire",
				"111=SlowJam",
				"112=Club",
				"113=Tango",
				"114=Samba",
				"115=Folklore",
				"116=Ballad",
				"117=PowerBallad",
				"118=RhythmicSoul",
				"119=Freestyle",
				"120=Duet",
				"121=PunkRock",
				"122=DrumSolo",
				"123=Acapella",
				"124=Euro-House",
				"125=DanceHall",
				"126=Goa",
				"127=Drum&Bass",
				"128=Club-House",
				"129=Hardcore",
				"130=Terror",
				"131=Indie",
				"132=BritPop",
				"133=Negerpunk",
				"134=PolskPunk",
				"135=Beat",
				"136=ChristianGangstaRap",
				"137=HeavyMetal",
				"138=BlackMetal",
				"139=Crossover",
				"140=ContemporaryChristian",
				"141=ChristianRock",
				"142=Merengue",
				"143=Salsa",
				"144=TrashMetal",
				"145=Anime",
				"146=JPop",
				"147=Synthpop"
			};
		}

		/// <summary>
		/// Cache filled by GetStyles; it stays null until the first lookup.
		/// </summary>
		private static Dictionary<int, string> styles;
	}
}
