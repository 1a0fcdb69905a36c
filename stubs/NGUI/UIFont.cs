// Stand-in for NGUI 2.x's UIFont: only the replacement reference that GUIScaleAdjust sets.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	UIFont mReplacement;

	public UIFont replacement
	{
		get { return mReplacement; }
		set { mReplacement = (value == this) ? null : value; }
	}
}
