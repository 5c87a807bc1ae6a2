/*
 * Passes the Slider's value to LeanLocalizedTextArgs.SetArg: once in Awake with the current value,
 * then on each OnValueChanged call. Either step is skipped when its target is unset.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lean.Localization
{
	public class LeanSliderToArg : MonoBehaviour
    {
		[Tooltip("The slider we're getting values from")]
		public Slider Slider;
		
		[Tooltip("The LeanLocalizedTextArgs we will send arguments to")]
		public LeanLocalizedTextArgs LocalizedTextArgs;

		public void OnValueChanged(float value)
		{
			if (LocalizedTextArgs != null)
			{
				LocalizedTextArgs.SetArg(value);
			}
		}

		protected virtual void Awake()
		{
			if (Slider != null && LocalizedTextArgs != null)
			{
				LocalizedTextArgs.SetArg(Slider.value);
			}
		}
	}
}
