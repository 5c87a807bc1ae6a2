// Stand-in for UnityEngine.UI's Graphic, Text, Image and Outline (engine not available here): values only, nothing is drawn.
using UnityEngine;

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = new Color(1f, 1f, 1f, 1f);
	}

	public class Text : Graphic
	{
		public string text = "";
		public int fontSize = 14;
	}

	public class Image : Graphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public Sprite sprite;
		public Type type;
		float fill = 1f;
		public float fillAmount { get { return fill; } set { fill = System.Math.Clamp(value, 0f, 1f); } }
	}

	public class Outline : MonoBehaviour
	{
		public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
	}
}
