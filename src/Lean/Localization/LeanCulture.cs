/*
 * Holds a serializable language and alias pair, plus an empty attribute marker.
 */
using System;
using UnityEngine;

namespace Lean.Localization
{
	[Serializable]
	public class LeanCulture
	{
		public string Language;

		public string Alias;
	}

	public class LeanLanguageNameAttribute : PropertyAttribute
	{
	}
}
