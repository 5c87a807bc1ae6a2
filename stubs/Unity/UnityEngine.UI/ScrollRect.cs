// Stand-in for UnityEngine.UI's ScrollRect (engine not available here): normalized position (0..1) kept in step with its scrollbars.
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content, viewport;
		public bool horizontal = true, vertical = true;
		public Vector2 velocity;
		public UnityEvent<Vector2> onValueChanged = new UnityEvent<Vector2>();
		float h, v = 1f;
		Scrollbar hBar, vBar;

		public Scrollbar horizontalScrollbar
		{
			get { return hBar; }
			set { if (hBar != null) hBar.onValueChanged.RemoveListener(OnH); hBar = value; if (hBar != null) hBar.onValueChanged.AddListener(OnH); }
		}
		public Scrollbar verticalScrollbar
		{
			get { return vBar; }
			set { if (vBar != null) vBar.onValueChanged.RemoveListener(OnV); vBar = value; if (vBar != null) vBar.onValueChanged.AddListener(OnV); }
		}

		public float horizontalNormalizedPosition { get { return h; } set { Set(value, v); } }
		public float verticalNormalizedPosition { get { return v; } set { Set(h, value); } }
		public Vector2 normalizedPosition { get { return new Vector2(h, v); } set { Set(value.x, value.y); } }

		void OnH(float x) { Set(x, v); }
		void OnV(float y) { Set(h, y); }

		/// <summary>
		/// Unlike Unity, where the normalized position is derived from the content's place inside
		/// the viewport and setting it moves the content, here the two numbers are only stored. The
		/// content and viewport are never read, and velocity never changes them.
		/// </summary>
		void Set(float x, float y)
		{
			x = System.Math.Clamp(x, 0f, 1f); y = System.Math.Clamp(y, 0f, 1f);
			if (x == h && y == v) return;
			h = x; v = y;
			if (hBar != null) hBar.value = x;
			if (vBar != null) vBar.value = y;
			onValueChanged.Invoke(new Vector2(x, y));
		}
	}
}
