/*
 * Holds a Popup that other scripts reach by finding the PopupReferrer tag.
 */
using UnityEngine;

public class PopupReferrer : MonoBehaviour {
	public Popup popup;
}
