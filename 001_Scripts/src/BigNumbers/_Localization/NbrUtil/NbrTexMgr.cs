/*
 * Loads digit images from Resources for the current language. A static table maps each supported
 * language to ten resource names, one per digit 0 to 9. The getters reduce the number to its last
 * digit, map the language preference to a table key through NbrAutoFont, and load "NumberTex/"
 * plus the chosen name. CreateSprite wraps that sprite in a new GameObject with a tinted
 * SpriteRenderer.
 */
using TalreLin.BigNumbers.App;
using System.Collections.Generic;
using static TalreLin.BigNumbers.Localization.TextManager;
using UnityEngine;

namespace TalreLin.BigNumbers.Localization.NbrUtil
{
	public class NbrTexMgr
	{
		private static AppPrefManager PrefManager => ProfileContextManager.Instance.AppPrefManager;

		/// <summary>
		/// Keyed by language, with exactly ten names per list, where the index is the digit drawn.
		/// The static constructor fills it once, and GetDictionnaryUsed returns this same instance.
		/// </summary>
		private static readonly Dictionary<Language, List<string>> m_LCountryNbr;

		static NbrTexMgr()
		{
			m_LCountryNbr = new Dictionary<Language, List<string>>
			{
				{
					Language.French,
					new List<string>
					{
						"0", "1bis", "2quad", "3", "4ter", "5", "6", "7", "8", "9"
					}
				},
				{
					Language.English,
					new List<string>
					{
						"0", "1bis", "2quad", "3", "4bis", "5", "6", "7bis", "8", "9"
					}
				},
				{
					Language.Norwegian,
					new List<string>
					{
						"0", "1", "2quad", "3", "4quad", "5", "6", "7bis", "8", "9bis"
					}
				},
				{
					Language.Spanish,
					new List<string>
					{
						"0", "1", "2quad", "3", "4bis", "5", "6", "7", "8", "9bis"
					}
				},
				{
					Language.Italian,
					new List<string>
					{
						"0", "1", "2quad", "3", "4ter", "5", "6", "7bis", "8", "9bis"
					}
				}
			};
		}

		public static Texture2D GetTexture(int Num)
		{
			// Only the last digit is kept, e.g. 47 % 10 = 7 selects list[7].
			Num %= 10;
			Language fontCorrespondingToLanguage = NbrAutoFont.GetFontCorrespondingToLanguage(PrefManager.CurrentLanguage);
			// Uses the indexer, so a language missing from the table throws KeyNotFoundException,
			// whereas GetSprite falls back to the English list.
			List<string> list = m_LCountryNbr[fontCorrespondingToLanguage];
			return (Texture2D)Resources.Load("NumberTex/" + list[Num]);
		}

		public static Sprite GetSprite(int Num)
		{
			Num %= 10;
			Language fontCorrespondingToLanguage = NbrAutoFont.GetFontCorrespondingToLanguage(PrefManager.CurrentLanguage);
			// GetValueOrDefault returns the English names when the mapped language has no entry.
			List<string> list = m_LCountryNbr.GetValueOrDefault(fontCorrespondingToLanguage, m_LCountryNbr[Language.English]);
			return Resources.Load<Sprite>("NumberTex/" + list[Num]);
		}

		public static GameObject CreateSprite(int Num, Color _Col)
		{
			Sprite sprite = GetSprite(Num);
			GameObject obj = new GameObject
			{
				name = "Sprite_" + Num
			};
			// The object is created at the scene root with a default transform, named after the
			// number passed in.
			obj.AddComponent<SpriteRenderer>();
			SpriteRenderer component = obj.GetComponent<SpriteRenderer>();
			component.sprite = sprite;
			component.color = _Col;
			return obj;
		}

		public static Dictionary<Language, List<string>> GetDictionnaryUsed()
		{
			return m_LCountryNbr;
		}
	}
}
