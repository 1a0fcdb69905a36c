/*
 * Redeems a gift code with the game server and applies the rewards it returns. A click starts a
 * coroutine that first asks the globalData object for the server URL if it is still "0", then
 * sends user id, device, escaped code and channel and parses the JSON reply. Code 0 means success:
 * the info field holds Base64 UTF-8 JSON with reward amounts, which are added, saved and listed in
 * the confirmation popup. Codes 1 to 5 and network errors set a message on the panel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;


public class GiftExchange : MonoBehaviour {

	public UILabel desc;
	public UILabel codeLabel;
	public GameObject giftCode;
	public GameObject mailConfirm;
	public MailConfirmButton confirmButton;
	public UILabel confirmTitle;
	public UILabel confirmContent;
	
	void OnClick() {
		// An empty code sends no request.
		if (codeLabel.text != string.Empty) {
			StartCoroutine(giftExchange());
		}
	}
	
	IEnumerator giftExchange () {
		
		if (globalData.serverurl == "0")
		{
			GameObject.Find("globalData").SendMessage("getServerUrl");	
			// Gives the URL fetch half a second before the request is built.
			yield return new WaitForSeconds(0.5f);			
		}
		
        // The code is escaped so that spaces and symbols in it can't break the query string.
        string url = string.Format("{0}/ma38GiftCode?userid={1}&device={2}&code={3}&type={4}",globalData.serverurl,globalData.numid,"ANDROID",Uri.EscapeDataString(codeLabel.text),globalData.derive_channel);
        Debug.Log("ma38GiftCode url=" + url);
			
		WWW www = new WWW(url);
		yield return www;

		if (String.IsNullOrEmpty(www.error)) {
			string returnText = www.text;
            Debug.Log("ma38GiftCode?return=" + returnText);
			
			Hashtable jsondata = globalData.strToTable(returnText);
            Int32 tempCode = Convert.ToInt32(jsondata["code"]); 
            // Any code other than 0 to 5 leaves the panel unchanged.
            if (tempCode == 0)
            {
               string tempInfo = Convert.ToString(jsondata["info"]);

               //解码
               byte[] outputb = Convert.FromBase64String(tempInfo);
               string orgStr = Encoding.UTF8.GetString(outputb);

               // The decoded info is itself a JSON object, parsed with the same helper as the
               // outer reply.
               Hashtable textTable = globalData.strToTable(orgStr);
               // A missing reward key converts to 0 and is skipped, because every reward below is
               // gated on a nonzero amount.
               Int32 tempGold = Convert.ToInt32(textTable["gold"]); 
               Int32 tempSoul = Convert.ToInt32(textTable["soul"]); 
               Int32 tempMissile = Convert.ToInt32(textTable["missile"]); 
               Int32 tempResource = Convert.ToInt32(textTable["resource"]); 
               Int32 tempShield = Convert.ToInt32(textTable["shield"]); 
               Int32 tempBuff = Convert.ToInt32(textTable["buff"]); 
               Int32 tempUnbuff = Convert.ToInt32(textTable["unbuff"]); 			   
			   
               // Adds one CRLF-wrapped line per nonzero reward for the popup; the two doubler
               // entries always show x1, whatever number was sent.
               string giftText = string.Empty;
               if (tempGold != 0)
               {
                   giftText += "\r\n金币 " + tempGold + "\r\n";                 
               } 
               if (tempSoul != 0)
               {
                   giftText += "\r\n魂币 " + tempSoul + "\r\n";
               }                
               if (tempMissile != 0)
               {
                   giftText += "\r\n邪恶导弹 x" + tempMissile + "\r\n";
               }
               if (tempResource != 0)
               {
                   giftText += "\r\n超级资源 x" + tempResource + "\r\n";
               }
               if (tempShield != 0)
               {
                   giftText += "\r\n公主护盾 x" + tempShield + "\r\n";
               }
               if (tempBuff != 0)
               {
                   giftText += "\r\n加倍器 x1\r\n";
               }
               if (tempUnbuff != 0)
               {
                   giftText += "\r\n取消加倍器 x1\r\n";
               }
				
				
                // Amounts may be negative: each balance is decrypted, adjusted, clamped at 0 and
                // re-encrypted, so 30 shekels with a gold value of -50 ends at 0.
                if (tempGold != 0)
                    Game.shekels = globalData.Encryptnum(Mathf.Max(globalData.Decryptionnum(Game.shekels) + tempGold, 0));
                if (tempSoul != 0)
                    Game.evilness= globalData.Encryptnum(Mathf.Max(globalData.Decryptionnum(Game.evilness) + tempSoul, 0));                
                // Stock slots are 0 for missiles, 1 for shields and 2 for resources.
                if (tempMissile != 0)
                    PowerupStocks.stocks[0] = Mathf.Max(PowerupStocks.stocks[0] + tempMissile, 0);
                if (tempResource != 0)
                    PowerupStocks.stocks[2] = Mathf.Max(PowerupStocks.stocks[2] + tempResource, 0);
                if (tempShield != 0)
                    PowerupStocks.stocks[1] = Mathf.Max(PowerupStocks.stocks[1] + tempShield, 0);                
                if (tempBuff != 0)
                    Game.shekelPickupDoubler = true;
                // If both buff and unbuff are nonzero, unbuff runs last and the doubler ends off.
                if (tempUnbuff != 0)
                    Game.shekelPickupDoubler = false;

                // Saves only when some reward was nonzero, since giftText stays empty otherwise.
                if (giftText != string.Empty)
                   Persistent.Save();
				
				confirmTitle.text = "已成功领取";
				confirmContent.text = giftText;
				giftCode.SetActive(false);
				// Marks the shared confirmation popup as not coming from mail before showing it in
				// place of the code panel.
				confirmButton.isMail = false;
				mailConfirm.SetActive(true);
            }
            else if (tempCode == 1)
            {    
                desc.text = "兑换码错误";
            }
            else if (tempCode == 2)
            {
                desc.text = "兑换码失效";
            }
            else if (tempCode == 3)
            {				
                desc.text = "兑换码已被使用";
            }
            else if (tempCode == 4)
            {				
                desc.text = "已经领取过该礼包";
            }
            else if (tempCode == 5)
            {				
                desc.text = "魔王不在家, 请稍后再试";
            }
		} else {
			// On any transport error one network message is shown and the reply is not read.
			desc.text = "网络异常, 请稍后重试";
		}
		
	}
}
