/*
 * When isMail is set, a click reactivates the mail box object.
 */
using UnityEngine;

public class MailConfirmButton : MonoBehaviour {
    public GameObject mailBox;
    public bool isMail;
	void OnClick(){
        if (isMail) {
            mailBox.SetActive(true);
        }
	}
}
