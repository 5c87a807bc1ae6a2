// Stand-in for the Lean Localization plug-in's LeanLocalization component (plug-in not available here): phrase texts
// come from the project's data file <dataPath>/Resources/Localization.json ({ "Phrase": { "English": "..", "Korean": ".." } }),
// object phrases (sprites) from the Phrases of the enabled LeanLocalization components.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Lean.Localization
{
	public class LeanLocalization : MonoBehaviour
	{
		public List<string> Languages = new List<string>();
		public List<LeanPhrase> Phrases = new List<LeanPhrase>();

		static readonly List<LeanLocalization> enabledOnes = new List<LeanLocalization>();
		static string currentLanguage = "English";
		static Dictionary<string, Dictionary<string, string>> texts;
		static string textsFile;

		// Setting it changes what the phrases answer and refreshes the enabled LeanLocalizedText components.
		public static string CurrentLanguage
		{
			get { return currentLanguage; }
			set
			{
				currentLanguage = value;
				foreach (var t in LeanLocalizedText.EnabledOnes.ToArray())
					t.UpdateLocalization();
			}
		}

		// The phrase's text in the current language, or null when there is none.
		public static string GetTranslationText(string phraseName)
		{
			Dictionary<string, string> byLanguage;
			string text;
			if (phraseName != null && Texts().TryGetValue(phraseName, out byLanguage) && byLanguage.TryGetValue(currentLanguage, out text))
				return text;
			var tr = Find(phraseName);
			return tr != null ? tr.Text : null;
		}

		// The Object (e.g. a Sprite) of the phrase's translation in the current language, or null.
		public static Object GetTranslationObject(string phraseName)
		{
			var tr = Find(phraseName);
			return tr != null ? tr.Object : null;
		}

		public LeanPhrase AddPhrase(string phraseName)
		{
			var phrase = Phrases.Find(p => p.Name == phraseName);
			if (phrase == null)
			{
				phrase = new LeanPhrase { Name = phraseName };
				Phrases.Add(phrase);
			}
			return phrase;
		}

		protected virtual void Awake()
		{
			if (Languages.Count == 0)   // the languages of the data file
				foreach (var byLanguage in Texts().Values)
					foreach (var lang in byLanguage.Keys)
						if (!Languages.Contains(lang)) Languages.Add(lang);
		}

		protected virtual void OnEnable() { enabledOnes.Add(this); }

		protected virtual void OnDisable() { enabledOnes.Remove(this); }

		static LeanTranslation Find(string phraseName)
		{
			foreach (var loc in enabledOnes)
				foreach (var phrase in loc.Phrases)
					if (phrase.Name == phraseName)
					{
						var tr = phrase.Translations.Find(x => x.Language == currentLanguage);
						if (tr != null) return tr;
					}
			return null;
		}

		// Loaded at first use (again when Application.dataPath points elsewhere).
		static Dictionary<string, Dictionary<string, string>> Texts()
		{
			var file = Application.dataPath + "/Resources/Localization.json";
			if (texts == null || textsFile != file)
			{
				textsFile = file;
				texts = File.Exists(file)
					? JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file))
					: new Dictionary<string, Dictionary<string, string>>();
			}
			return texts;
		}
	}
}
