/*
 * Shows the purchase confirmation dialog. ShowOn sets the description for the given product, hands
 * the id to the OK button, opens the dialog found through the tagged referrer and hides the store
 * panel. The dialog closes whenever the application regains focus.
 */
using System.Collections.Generic;
using UnityEngine;

public class SecondConfirm : MonoBehaviour 
{

	public UILabel description;
	public GameObject iap;
	public SecondConfirmButton OkButton;
	
	static Dictionary<string, int> em;
	
	public void ShowOn(string purchaseID)
	{
		switch(purchaseID)
	    {
	    	// Each product answers to two ids; an id not listed here keeps whatever description
	    	// was set last.
	    	case "iapdoubler":
			case "DOUBLER_ID":
			description.text = "花费18元购买1个双倍金币buff";
			break;
			case "iappack1":
			case "BADDIE_PACK_ID":
			description.text = "花费3元购买1000金币";
			break;
		    case "iappack2":
			case "DEVIOUS_PACK_ID":
			description.text = "花费6元购买2200金币";
			break;	
			case "iappack3":
			case "BIGBOSS_PACK_ID":
			description.text = "花费30元购买11000金币和5魂币";
			break;
			case "iappack4":
			case "VILLAIN_PACK_ID":
			description.text = "花费6元购买12魂币";
			break;
			case "iappack5":
			case "RECAPTURE_ID":
			description.text = "花费3元购买1次重新捕捉公主";
			break;
			case "iappack6":
			case "SKIPRETRY_ID":
			description.text = "花费3元购买一次跳过关卡";
			break;
			case "iappack7":
			case "DOOMSDAY_ID":
			description.text = "花费1元购买一个邪恶导弹";
			break;
			case "iappack8":
			case "MEGASCREAM_ID":
			description.text = "花费1元购买一个超级资源";
			break;
			case "iappack9":
			case "PRINCESSSHIELD_ID":
			description.text = "花费1元购买一个公主护盾";
			break;
			case "iappack10":
			case "VALUEPACK1_ID":
			description.text = "花费6元购买1000金币,10魂币,1个邪恶导弹,1个超级资源,1个公主护盾";
			break;
			case "iappack11":
			case "VALUEPACK2_ID":
			description.text = "花费18元购买3000金币,20魂币,2个邪恶导弹,2个超级资源,2个公主护盾";
			break;
			case "iappack12":
			case "VALUEPACK3_ID":
			description.text = "花费30元购买1000金币,60魂币,3个邪恶导弹,3个超级资源,3个公主护盾";
			break;
		}
		// Stored on the OK button, which passes it to the purchase call when pressed.
		OkButton.purchaseID = purchaseID;
		
		GameObject.FindGameObjectWithTag("SecondConfirmReferrer").GetComponent<SecondConfirmReferrer>().secondconfirm.gameObject.SetActive(true);
		if(iap != null)
		{
			iap.SetActive(false);
		}
	}

	void OnApplicationFocus(bool isFocus)
	{
		// Runs each time the app regains focus, whether or not the dialog is open.
		if(isFocus)
			{
				GameObject.FindGameObjectWithTag("SecondConfirmReferrer").GetComponent<SecondConfirmReferrer>().secondconfirm.gameObject.SetActive(false);
			}
	}

}
