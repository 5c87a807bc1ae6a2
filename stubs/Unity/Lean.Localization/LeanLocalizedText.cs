// Stand-in for the Lean Localization plug-in's LeanLocalizedText and LeanLocalizedTextArgs (plug-in not available
// here): sets the Text on the same object from the phrase PhraseName when enabled and when the language changes.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Lean.Localization
{
	public class LeanLocalizedText : MonoBehaviour
	{
		public string PhraseName;

		internal static readonly List<LeanLocalizedText> EnabledOnes = new List<LeanLocalizedText>();

		public void UpdateLocalization()
		{
			var text = GetComponent<Text>();
			var phrase = LeanLocalization.GetTranslationText(PhraseName);
			if (text != null && phrase != null)
				text.text = Format(phrase);
		}

		protected virtual string Format(string phrase) { return phrase; }

		protected virtual void OnEnable()
		{
			EnabledOnes.Add(this);
			UpdateLocalization();
		}

		protected virtual void OnDisable() { EnabledOnes.Remove(this); }
	}

	// The phrase is a format string; SetArg fills its {0}.
	public class LeanLocalizedTextArgs : LeanLocalizedText
	{
		object arg;

		public void SetArg(object value)
		{
			arg = value;
			UpdateLocalization();
		}

		protected override string Format(string phrase) { return string.Format(phrase, arg); }
	}
}
