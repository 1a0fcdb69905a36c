/*
 * Pauses the game while the powerup store is open and multiplies the widget depths under the shelf
 * and the currencies by 10. Closing the store undoes both.
 */
using UnityEngine;

public class PowerupStoreCloseButton : MonoBehaviour 
{
	const int depthFactor = 10;
	
	public GameObject powerupStore;
	public Transform powerupShelf;
	public Transform currencies;
	public GameObject purchasedSpinner;
	
	void DepthOffset(Transform parent, bool divide)
	{
		foreach (Transform child in parent)
		{
			UIWidget widget = child.GetComponent<UIWidget>();
			if (widget)
			{
				// Recurses through every descendant. Because the depths were multiplied first,
				// integer division restores them exactly, for example 3 to 30 and back to 3.
				if (divide) widget.depth /= depthFactor;
				else widget.depth *= depthFactor;
			}
			DepthOffset(child, divide);
		}
	}
	
	void OnEnable()
	{
		Time.timeScale = 0;
		DepthOffset(powerupShelf, false);
		DepthOffset(currencies, false);
	}
	
	void OnDisable()
	{
		purchasedSpinner.SetActive(false);
	}
	
	public void OnClick()
	{
		powerupStore.SetActive(false);
		Time.timeScale = 1;
		DepthOffset(powerupShelf, true);
		DepthOffset(currencies, true);
	}
}
