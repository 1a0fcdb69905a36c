/*
 * Each time the gift code panel is shown, it resets the prompt and clears the entered code.
 */
using UnityEngine;

public class GiftCode : MonoBehaviour {
	
	public UILabel desc;
	public UILabel code;
	
	void OnEnable() {

		desc.text = "请输入兑换码";
		code.text = string.Empty;
	}
	
	void Start () {

	}
}
