using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
	/// <summary>
	/// Shows a blueprint stat as a number and as a bar filled up to maxValue.
	/// </summary>
	public class StatBar : MonoBehaviour
	{
		[SerializeField] private Image fillImage;
		[SerializeField] private Text valueLabel;
		[SerializeField] private int maxValue = 10;

		public void SetValue(int value)
		{
			fillImage.fillAmount = Mathf.Clamp01((float)value / maxValue);
			valueLabel.text = value.ToString();
		}
	}
}
