/*
 * Keeps the most recently awakened instance in a static field; Go does nothing.
 */
using UnityEngine;


class UpsightContentRequester : MonoBehaviour
{
	private static UpsightContentRequester upsightContentRequester = null;
	
	void Awake() {
		upsightContentRequester = this;
	}

    public static void Go(string id)
    {
    }
}
