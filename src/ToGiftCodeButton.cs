/*
 * Opens the gift code panel, whose OnEnable resets its labels.
 */
using UnityEngine;

public class ToGiftCodeButton : MonoBehaviour {

    public GiftCode giftCode;
	
	void OnClick() {
        giftCode.gameObject.SetActive(true);
	}
}
