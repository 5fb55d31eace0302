/*
 * Looks up display strings by category and key. Awake registers the component as Instance and
 * indexes the serialized categories into a dictionary of dictionaries; Localize reads that index,
 * so it must run after Awake. Only English exists, and whenever a lookup misses, the key itself is
 * returned.
 */
using System.Collections.Generic;
using GARVINOR.Plugins.String;
using UnityEngine;
using System;

namespace GARVINOR.Plugins.Localization
{
	public class LocalizationManager:MonoBehaviour
	{
		private enum Language
		{
			en
		}

		[SerializeField] private Category[] categories;

		private Dictionary<string, Dictionary<string, Localizations>> indexedEntries;

		public static LocalizationManager Instance { get; private set; }

		private Language GetLanguage()
		{
			return Language.en;
		}

		private void Awake()
		{
			Instance = this;
			indexedEntries = new Dictionary<string, Dictionary<string, Localizations>>();
		 	for (int i = 0; i < categories.Length; i++)
			{
				Category category = categories[i];
				Dictionary<string, Localizations> entriesDict = new Dictionary<string, Localizations>();
				// Add throws on a repeated category name or, below, on a repeated key within one
				// category.
				indexedEntries.Add(category.Name, entriesDict);
				for (int j = 0; j < category.Entries.Length; j++)
				{
					Entry entry = category.Entries[j];
					entriesDict.Add(entry.Key, entry.Localizations);
				}
			}
		}

		public string Localize(string category, string key)
		{
			string finalStr = key;
			Language lang = GetLanguage();
			Dictionary<string, Localizations> categoryDict = null;
			if (indexedEntries.TryGetValue(category, out categoryDict))
			{
				Localizations localized = new Localizations();
				if (categoryDict.TryGetValue(key, out localized))
				{
					string newStr = null;
					switch (lang)
					{
						case Language.en:
							newStr = localized.en;
							break;
					}
					// An empty or null translation also falls back to the key: Localize("menu",
					// "play") with en set to "" returns "play".
					if (!newStr.IsNullOrEmpty()) finalStr = newStr;
				}
			}
			return finalStr;
		}

		[Serializable]
		public struct Entry
		{
			public string Key;

			public Localizations Localizations;
		}

		[Serializable]
		public struct Localizations
		{
			public string en;
		}

		[Serializable]
		public struct Category
		{
			public string Name;

			public Entry[] Entries;
		}
	}
}
