/*
 * Hands the same mail text to the content view and the confirm button, then shows the content, so
 * a claim acts on the mail being read.
 */
using UnityEngine;

public class ToMailContentButton : MonoBehaviour {
	public MailContent mailContent;
	public ToMailConfirmButton button;
	public string mail;
	
	private void OnClick()
	{
		mailContent.mail = mail;
		button.mail = mail;
		mailContent.gameObject.SetActive(true);
	}
}
