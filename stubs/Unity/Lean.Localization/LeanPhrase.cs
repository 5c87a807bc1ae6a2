// Stand-in for the Lean Localization plug-in's LeanPhrase and LeanTranslation (plug-in not available here): a named
// phrase with one translation (text and/or object) per language.
using System;
using System.Collections.Generic;

namespace Lean.Localization
{
	[Serializable]
	public class LeanPhrase
	{
		public string Name;
		public List<LeanTranslation> Translations = new List<LeanTranslation>();
	}

	[Serializable]
	public class LeanTranslation
	{
		public string Language;
		public string Text;
		public UnityEngine.Object Object;
	}
}
