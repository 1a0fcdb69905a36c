using UnityEngine;

/// <summary>
/// The mega scream powerup: once activated, the next trap taken from the shelf costs no screams
/// (DragIcon.Bought uses it up).
/// </summary>
public class MegaScream : MonoBehaviour
{
	public static MegaScream megaScream;

	[HideInInspector] public bool active;

	void Awake()
	{
		megaScream = this;
	}

	public void Activate()
	{
		active = true;
		if (animation)
			animation.Play("scream");
	}
}
