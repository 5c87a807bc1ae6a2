// Stand-in for UnityEngine.UI's Scrollbar and Slider (engine not available here): value clamped, onValueChanged fired when it changes.
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Scrollbar : Selectable
	{
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();
		float val, sz = 0.2f;
		public float size { get { return sz; } set { sz = System.Math.Clamp(value, 0f, 1f); } }
		public float value
		{
			get { return val; }
			set { float v = System.Math.Clamp(value, 0f, 1f); if (v == val) return; val = v; onValueChanged.Invoke(v); }
		}
	}

	public class Slider : Selectable
	{
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();
		public float minValue = 0f, maxValue = 1f;
		float val;
		public float value
		{
			get { return val; }
			// Unity's Slider also has a wholeNumbers option that rounds the value; here the value
			// is only clamped to minValue and maxValue.
			set { float v = System.Math.Clamp(value, minValue, maxValue); if (v == val) return; val = v; onValueChanged.Invoke(v); }
		}
	}
}
