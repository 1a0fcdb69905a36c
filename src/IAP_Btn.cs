/*
 * Keeps this button beside a label and shows its sprite only while the game is in the shop state.
 * A click opens the purchase group, but only while the sprite is shown.
 */
using UnityEngine;

public class IAP_Btn : MonoBehaviour
{
	public float margin;

	public GameObject iapGroup;

	public UILabel label;

	private Bounds bOld;

	private void Update()
	{
		if (label != null)
		{
			Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(label.transform);
			// Bounds are cached, so the button is repositioned only when the label moves or
			// changes size.
			if (bounds != this.bOld)
			{
				// The x becomes the label's left edge minus margin. For example, center 10,
				// extents 4 and margin 1 give 5.
				float left = bounds.center.x - (bounds.extents.x + this.margin);
				Vector3 position = base.transform.position;
				position.x = left;
				base.transform.position = position;
				this.bOld = bounds;
			}
		}
		base.GetComponent<UISprite>().enabled = (Game.game.state == Game.State.shop);
	}

	private void OnClick()
	{
		if (base.GetComponent<UISprite>().enabled)
		{
			this.iapGroup.SetActive(true);
		}
	}
}
