// Stand-in for UnityEngine.UI's Toggle and ToggleGroup (engine not available here): isOn fires onValueChanged when it changes.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Toggle : Selectable
	{
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
		bool on;
		ToggleGroup grp;

		public ToggleGroup group
		{
			get { return grp; }
			set { if (grp != null) grp.toggles.Remove(this); grp = value; if (grp != null) grp.toggles.Add(this); }
		}

		// In a group that may not be all off, the last toggle on stays on; turning one on turns the others off.
		public bool isOn
		{
			get { return on; }
			set
			{
				if (on == value) return;
				if (!value && grp != null && !grp.allowSwitchOff && !grp.toggles.Exists(t => t != this && t.on)) return;
				on = value;
				if (value && grp != null)
					foreach (Toggle t in grp.toggles.ToArray()) if (t != this) t.isOn = false;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class ToggleGroup : MonoBehaviour
	{
		public bool allowSwitchOff;
		internal readonly List<Toggle> toggles = new List<Toggle>();
	}
}
