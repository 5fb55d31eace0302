/*
 * Toggles the visibility of one RectTransform each time Space is pressed.
 */
using GARVINOR.Plugins.UI;
using UnityEngine;

public class UIHideTest : MonoBehaviour
{
	[SerializeField] private RectTransform rectTfm;

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Space))
			rectTfm.ToggleVisibility();
	}
}
