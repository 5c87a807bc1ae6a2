// Stand-in for UnityEngine.UI's InputField (engine not available here): no keyboard; the host sets text and ends the edit.
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		public UnityEvent<string> onValueChanged = new UnityEvent<string>();
		public UnityEvent<string> onEndEdit = new UnityEvent<string>();
		public int characterLimit;
		public Text textComponent;
		public Graphic placeholder;
		string txt = "";

		// Cut to characterLimit (0 = none); shown in textComponent; onValueChanged when the value changes.
		public string text
		{
			get { return txt; }
			set
			{
				string v = value ?? "";
				if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
				if (v == txt) return;
				txt = v;
				if (textComponent != null) textComponent.text = v;
				onValueChanged.Invoke(v);
			}
		}
	}
}
