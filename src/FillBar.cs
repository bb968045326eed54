/*
 * Sets an image's fill from a value clamped to 0 through 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Rennotra.UI
{
	public class FillBar : MonoBehaviour
	{
		public Image fill;

		public void SetValue(float value)
		{
			fill.fillAmount = Mathf.Clamp01(value);
		}
	}
}
