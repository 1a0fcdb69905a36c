/*
 * Receives JSON callback strings through OnSdkMsgCallback, parses them with LitJson and routes
 * each callbackType to a handler, most of which only log. The login callback copies SDK identity
 * properties into globalData. For a fixed set of channels it then uses the device id as the
 * account; for all others it runs the login coroutine against the game server. Both paths end in
 * getNumId, which fetches a numeric id. A verified order callback grants the item and starts
 * sendPayLog to report the payment. The server coroutines share globalData fields, and each first
 * asks the globalData object for a server url when serverurl still equals "0", then waits half a
 * second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using BrivoRix.Unity3d;

namespace BrivoRix.Unity3d
{
    /// <summary>
    /// Being a component lets this class receive SendMessage calls by method name and run its
    /// network steps with StartCoroutine.
    /// </summary>
    public class SdkU3dCallbackMessage : MonoBehaviour
    {

        public SdkU3dCallbackMessage()
        {
        }

        void Start()
        {
            // Keeps this object across scene loads, so callbacks still arrive and running
            // coroutines such as login are not stopped when the scene changes.
            DontDestroyOnLoad(transform.gameObject);
        }

        /// <summary>
        /// Entry point for every SDK callback. jsonstr must be an object with callbackType
        /// (string), code (int) and data, and data's JSON type must match the cast used for that
        /// callback: a string for most, an object for OnOrderCheck and a bool for OnIsDarenUpdated.
        /// A mismatched type makes the LitJson cast throw. A callbackType that matches no label
        /// falls through the switch and does nothing.
        /// </summary>
        public void OnSdkMsgCallback(string jsonstr)
        {
            log("CallbackMessage - OnGameSdkCallback message: jsonstr=" + jsonstr);

            JsonData json = JsonMapper.ToObject(jsonstr);

            string callbackType = (string)json["callbackType"];
            // The (int) cast needs code to be read as an int JSON value; a value LitJson reads as
            // a long or a double makes the cast throw.
            int code = (int)json["code"];
            JsonData data = json["data"];

            // Matching is exact and case-sensitive, so each label must equal, letter for letter,
            // the string the sender puts in callbackType.
            switch (callbackType)
            {
                case "OnFinishInit": 				//  初始化结束回调
                    OnFinishInit(code, (string)data);
                    break;
                case "OnLoginDone": 				//  登录结束回调
                    OnLoginDone(code, (string)data);
                    break;
                case "onLogoutDone": 				//  注销结束回调
                    OnLogoutDone(code, (string)data);
                    break;
                case "OnLeaveSdk": 					//	SDK离开回调
                    OnLeaveSdk(code, (string)data);
                    break;
                case "OnOrderCheck":				//  订单检查回调
                    OnOrderCheck(code, data);
                    break;
                case "OnContinue": 					//  继续游戏回调
                    OnContinue(code, (string)data);
                    break;
                case "OnExitView": 					//  退出游戏回调
                    OnExitView(code, (string)data);
                    break;
                // These query callbacks are matched but not passed on, so their data is ignored at
                // this point.
                case "OnQueryFriendList": 			//  好友列表查询结果回调
                    break;
                case "OnQueryAvailablesInvitees": 	//  可邀请对象查询结果回调
                    break;
                case "OnQueryMyAccount": 			//  查询自己账户结果回调
                    break;
                case "OnApplyFriend": 				//  申请游戏好友结果回调
                    break;
                case "OnIsDarenUpdated": 			//  通知账户是否数据更新成功回调
                    // This callback's data must be a JSON boolean, not a string, for the (bool)
                    // cast to succeed.
                    OnIsDarenUpdated(code, (bool)data);
                    break;
                case "OnQueryRank": 				//  查询排行榜回调
                    break;

            }

        }

        /**
         * 回调：初始化结束
         */
        private void OnFinishInit(int code, string msg)
        {
            log(string.Format("CallbackMessage - OnFinishInit: code={0}, msg={1}", code, msg));
        }

        /**
         * 回调：登录结束
         */
        private void OnLoginDone(int code, string msg)
        {
            log(string.Format("CallbackMessage - OnLoginDone: code={0}, msg={1}", code, msg));
            // Only the uid is printed, with "0" when UIN is null; the session is masked as ***.
            log(string.Format("uid={0}, session={1}", (SdkU3d.getPropStr("UIN") == null) ? "0" : SdkU3d.getPropStr("UIN"),
                "***"));
            // Resets the saved serverData int to 0 on every login. Save writes PlayerPrefs to disk
            // now rather than waiting for application quit.
            PlayerPrefs.SetInt("serverData", 0);
            PlayerPrefs.Save();
            // A null UIN becomes "0" here and an empty one becomes "0" just below, so at this
            // point uid is neither null nor empty.
            globalData.uid = (SdkU3d.getPropStr("UIN") != null) ? SdkU3d.getPropStr("UIN") : "0";
            if (globalData.uid == string.Empty)
            {
                globalData.uid = "0";
            }
            // SESSION, login_channel, pay_channel, app_channel and udid are copied without a
            // default and may be null. Only uid, deviceid and platform fall back to "0".
            globalData.session = SdkU3d.getPropStr("SESSION");
            globalData.deviceid = (SdkU3d.getPropStr("DEVICE_ID") != null) ? SdkU3d.getPropStr("DEVICE_ID") : "0";
            globalData.platform = (SdkU3d.getPlatform() != null) ? SdkU3d.getPlatform() : "0";
            globalData.login_channel = SdkU3d.getChannel();
            // The pay channel is looked up for one fixed product id string.
            globalData.pay_channel = SdkU3d.getPayChannelByPid("com.zenvalor.xegb.iappack1");
            globalData.app_channel = SdkU3d.getAppChannel();
            globalData.udid = SdkU3d.getUdid();
            log(string.Format("OnLoginDone: sdkUid={0}, session={1}, deviceId={2}, platform={3}, login_channel={4}, app_channel={5}, pay_channel={6} udid={7}",
                globalData.uid, "***", globalData.deviceid, globalData.platform, globalData.login_channel,
                globalData.app_channel, globalData.pay_channel, globalData.udid));

            // For these four login channels no server login is made: the udid becomes both uid and
            // aid, aid is saved to PlayerPrefs, and getNumId runs at once. Every other channel
            // goes through login, which sets aid from the server reply before it starts getNumId.
            // Either way getNumId runs only after aid has been set.
            if(globalData.login_channel == "play_telecom" || globalData.login_channel == "wo_app" || globalData.login_channel == "mm_10086" || globalData.login_channel == "g_10086")
            {
            	//not validate
            	globalData.uid = globalData.udid;
                globalData.aid = globalData.udid;
                PlayerPrefs.SetString("aid", globalData.aid);
                PlayerPrefs.Save();
                StartCoroutine(getNumId());
            }else{
            	StartCoroutine(login());
            }
            
        }

        /// <summary>
        /// Sends the SDK identity to the server's Login endpoint. On status 0 it replaces aid, uid
        /// and session with the server's values, writes uid and session back into the SDK, reports
        /// game login success and then chains getNumId. A network error, a missing "s" key or a
        /// non-zero status ends the coroutine quietly, with globalData left unchanged.
        /// </summary>
        IEnumerator login()
        {
            // If serverurl still equals "0", the globalData object is asked to fetch one and the
            // coroutine waits 0.5 s. The request below goes out after that wait whether or not
            // serverurl has since been filled in.
            if(globalData.serverurl == "0") {
                GameObject.Find("globalData").SendMessage("getServerUrl");
                yield return new WaitForSeconds(0.5f);
            }
            string acountid = globalData.uid + "@" + globalData.platform + "." + globalData.login_channel + ".win.game.example";
            // Values are placed into the query string as they are, with no escaping applied here.
            // SDK version, os and app version are sent alongside the identity fields.
            string url = string.Format("{0}/Login?u={1}&s={2}&d={3}&f={4}&l={5}&a={6}&p={7}&v={8}&n={9}&i={10}&c={11}&sv={12}&o={13}&av={14}", globalData.serverurl, globalData.uid,
                globalData.session, globalData.deviceid, globalData.platform, globalData.login_channel, globalData.app_channel, globalData.pay_channel,
                globalData.os_ver, globalData.udid, acountid, globalData.mac, SdkU3d.getSDKVersion(globalData.login_channel), globalData.os, globalData.app_ver);
            // When md5code is set, the same URL is rebuilt with an extra md parameter, so both
            // format strings must change together when a parameter is added.
            if(globalData.md5code != string.Empty)
            {
                url = string.Format("{0}/Login?u={1}&s={2}&d={3}&f={4}&l={5}&a={6}&p={7}&v={8}&n={9}&i={10}&c={11}&sv={12}&o={13}&av={14}&md={15}", globalData.serverurl, globalData.uid,
                    globalData.session, globalData.deviceid, globalData.platform, globalData.login_channel, globalData.app_channel, globalData.pay_channel,
                    globalData.os_ver, globalData.udid, acountid, globalData.mac, SdkU3d.getSDKVersion(globalData.login_channel), globalData.os, globalData.app_ver, globalData.md5code);
            }
            // Only the endpoint is logged, which keeps the session and the other query values out
            // of the log.
            Debug.Log("Login url=" + globalData.serverurl + "/Login");
            WWW www = new WWW(url);
            // Yielding the WWW suspends the coroutine until the request completes.
            yield return www;
            if (string.IsNullOrEmpty (www.error)) {
                string text = www.text;
                Debug.Log("Login?return=" + text);
                // Convert.ToInt64 accepts the "s" status whether strToTable stored it as a string
                // or as a number.
                Hashtable retTable = globalData.strToTable(text);
                if (retTable.ContainsKey("s") && Convert.ToInt64(retTable["s"]) == 0)
                {
                    // The "d" field is Base64 text. Its UTF-8 decoding is parsed again with
                    // strToTable to give aid, sdkUid and token. Invalid Base64 makes
                    // FromBase64String throw, which ends the coroutine.
                    string strTemp = (string)retTable["d"];
                    byte[] bTemp = Convert.FromBase64String(strTemp);
                    strTemp = System.Text.Encoding.UTF8.GetString(bTemp);
                    Hashtable dataTable = globalData.strToTable(strTemp);
                    globalData.aid = Convert.ToString(dataTable["aid"]);
                    globalData.uid = Convert.ToString(dataTable["sdkUid"]);
                    globalData.session = Convert.ToString(dataTable["token"]);
                    // Writing the server-issued uid and token back into the SDK means later
                    // getPropStr calls for UIN and SESSION return these values.
                    SdkU3d.setPropStr("UIN",globalData.uid);
                    SdkU3d.setPropStr("SESSION",globalData.session);
                    SdkU3d.ntGameLoginSuccess();
                    PlayerPrefs.SetString("aid", globalData.aid);
                    PlayerPrefs.Save();

                    // getNumId reads the aid assigned just above, so it has to start after that
                    // assignment.
                    StartCoroutine(getNumId());
                }
            }
        }

        /// <summary>
        /// Fetches a numeric id for globalData.aid from the GetNubId endpoint. The "d" value is
        /// stored as a string in globalData.numid only when status "s" is 0; on any error numid
        /// keeps its previous value.
        /// </summary>
        IEnumerator getNumId()
        {
            if (globalData.serverurl == "0")
            {
                GameObject.Find("globalData").SendMessage("getServerUrl");
                yield return new WaitForSeconds(0.5f);
            }
            // aid goes into the query unescaped; string.Format writes a null aid as an empty u
            // value.
            string url = string.Format("{0}/GetNubId?u={1}", globalData.serverurl, globalData.aid);
            Debug.Log("GetNubId url=" + url);
            WWW www = new WWW(url);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                string text = www.text;
                Debug.Log("GetNubId?return=" + text);
                Hashtable retTable = globalData.strToTable(text);
                if (retTable.ContainsKey("s") && Convert.ToInt32(retTable["s"]) == 0)
                {
                    globalData.numid = Convert.ToString(retTable["d"]);
                }
            }
        }

        /// <summary>
        /// Posts the SDK identity as form fields to a fixed authentication address and logs the
        /// outcome. It changes no shared state and reports only through log. It reads identity
        /// straight from the SDK: uid and deviceId default to "0", and platform defaults to an
        /// empty string.
        /// </summary>
        IEnumerator validateAccessTokenUsingOauthCodeGAS()
        {
            log("validateAccessTokenUsingOauthCodeGAS");

            WWWForm form = new WWWForm();

            string channel_name = SdkU3d.getChannel();
            string uid = (SdkU3d.getPropStr("UIN") != null) ? SdkU3d.getPropStr("UIN") : "0";
            if (uid == string.Empty)
            {
                uid = "0";
            }
            string platform = (SdkU3d.getPlatform() != null) ? SdkU3d.getPlatform() : string.Empty;
            string deviceId = (SdkU3d.getPropStr("DEVICE_ID") != null) ? SdkU3d.getPropStr("DEVICE_ID") : "0";
            string username = uid + "@" + platform + "." + channel_name + ".win.game.example";

            // gameid, hostid, ip and channel_gameid are fixed values sent with every request.
            form.AddField("gameid", "g0");
            form.AddField("hostid", "600");
            form.AddField("channel", channel_name);
            form.AddField("platform", platform);
            form.AddField("ip", "127.0.0.1");
            form.AddField("username", username);
            form.AddField("sessionid", SdkU3d.getPropStr("SESSION"));
            form.AddField("deviceid", deviceId);
            form.AddField("channel_gameid", "g0");
            form.AddField("app_channel", channel_name + "_appchannel");
            string postUrl = "http://203.0.113.10:9999/sauth";

            // The logged query mirrors the form fields but masks sessionid as ***.
            log(string.Format("validateAccessTokenUsingOauthCodeGAS:{0}?gameid={1}&hostid={2}&channel={3}&platform={4}&ip={5}&username={6}&sessionid={7}&deviceid={8}&channel_gameid={9}&app_channel={10}",
                postUrl, "g0", "600", channel_name, platform, "127.0.0.1", username, "***", deviceId, "g0", channel_name + "_appchannel"));

            WWW www = new WWW(postUrl, form);
            yield return www;
            string errorRet = string.Empty;

            // A transport error is only logged. Otherwise the body must be JSON with an int code,
            // or the cast below throws.
            if (!string.IsNullOrEmpty(www.error))
            {
                errorRet = "WWW error: " + www.error + "content: " + www.text;
                log(errorRet);
            }
            else
            {
                JsonData jsonNode = JsonMapper.ToObject(www.text);
                log("validateAccessTokenUsingOauthCodeGAS " + www.text);
                int code = (int)jsonNode["code"];
                // Code 400 also reads an int subcode to choose one of three messages. Codes 401,
                // 501, 502 and -1 each log a fixed message, and 200 logs success. Any other code
                // falls through, leaving only the raw reply in the log.
                switch (code)
                {
                    case 400:
                        int subCode = (int)jsonNode["subcode"];
                        if (subCode == 0) errorRet = "validateAccessTokenUsingOauthCodeGAS code 400: unknown cmd";
                        else if (subCode == 1) errorRet = "validateAccessTokenUsingOauthCodeGAS code 400: invalid param";
                        else errorRet = "validateAccessTokenUsingOauthCodeGAS code 400: bad gameid";
                        log(errorRet);
                        yield break;
                    case 401:
                        errorRet = "validateAccessTokenUsingOauthCodeGAS code 401: auth fail";
                        log(errorRet);
                        yield break;
                    case 501:
                        errorRet = "validateAccessTokenUsingOauthCodeGAS code 501: internal error";
                        log(errorRet);
                        yield break;
                    case 502:
                        errorRet = "validateAccessTokenUsingOauthCodeGAS code 502: external system error";
                        log(errorRet);
                        yield break;
                    case -1:
                        errorRet = "validateAccessTokenUsingOauthCodeGAS :parse code error";
                        log(errorRet);
                        yield break;
                    case 200:
                        log("jfLogin OK!");
                        yield break;
                }
            }
        }

        /**
         * 回调：注销结束
         */
        private void OnLogoutDone(int code, string msg)
        {
            log(string.Format("CallbackMessage - OnLogoutDone: code={0}, msg={1}", code, msg));
        }

        /**
         * 回调：SDK离开
         */
        private void OnLeaveSdk(int code, string msg)
        {
            log(string.Format("CallbackMessage - OnLeaveSdk: code={0}, msg={1}", code, msg));
        }

        /**
         * 回调：订单检查
         */
        private void OnOrderCheck(int code, JsonData jsonOrder)
        {
            // Hides the purchase loading indicator. If a salesPackage object is in the scene, its
            // Button child is told to disable its own loading state. This happens for every order
            // callback, whatever the order's status.
            Jive.iapLoading.SetActive(false);
            GameObject disableLoad = GameObject.Find("salesPackage");
            if(disableLoad != null)
            {
                disableLoad.transform.FindChild("Button").SendMessage("disableLoading");
            }
            // Only OS_SDK_CHECK_OK grants anything. The product id is mapped to an item id, the
            // purchase is applied, globalData is asked to sendRecord, and sendPayLog reports the
            // payment under the same item id. Other statuses are only logged.
            NtOrderInfo order = NtOrderInfo.FromJsonData(jsonOrder);
            Debug.Log(string.Format("CallbackMessage - OnOrderCheck: code={0} order={1} status={2}", code, order.orderId, order.orderStatus));
            if (order.orderStatus == OrderStatus.OS_SDK_CHECK_OK)
            {
                Debug.Log("order.orderStatus == OrderStatus.OS_SDK_CHECK_OK");
                IAP.ApplyPurchase(IAP.GetItemIDForProductId(order.productId), false);
                GameObject.Find("globalData").SendMessage("sendRecord");
                StartCoroutine(sendPayLog(IAP.GetItemIDForProductId(order.productId),order.orderId));
            }
        }

        /// <summary>
        /// Maps the purchased item id to the cash, soul, item name and item count sent to the
        /// PayLog endpoint, then sends them with the account fields and Game.evilness as decoded by
        /// Decryptionnum. An unknown item id sends cash "0", soul "0" and null item fields, which
        /// string.Format writes as empty.
        /// </summary>
        IEnumerator sendPayLog(string iappack, string orderId)
        {
            string soul="0";
            string cash="0";
            string itemName=null;
            string itemNum=null;
            	
            // Each if sets only the fields that pack uses. E.g. iappack3 sends cash 30, gold 11000
            // and soul 5, while iappack4 sends cash 6 and soul 12 with no item name or count.
            if (iappack == "iappack1")
            {
                cash = "3";
                itemName = "gold";
                itemNum = "1000";
            }

            if (iappack == "iappack2")
            {
                cash = "6";
                itemName = "gold";
                itemNum = "2200";
            }

            if (iappack == "iappack3")
            {
                cash = "30";
                itemName = "gold";
                itemNum = "11000";
                soul = "5";
            }
            if (iappack == "iappack4")
            {
                cash = "6";
                soul = "12";
            }
            if (iappack == "iappack5")
            {
                cash = "3";
                itemName = "recapture";
                itemNum = "1";
            }
            
            if (iappack == "iappack6")
            {
                cash = "3";
                itemName = "skipLevel";
                itemNum = "1";
            }

            if (iappack == "iappack7")
            {
                cash = "1";
                itemName = "doomsday";
                itemNum = "1";
            }

            if (iappack == "iappack8")
            {
                cash = "1";
                itemName = "megaScream";
                itemNum = "1";
            }

            if (iappack == "iappack9")
            {
                cash = "1";
                itemName = "shield";
                itemNum = "1";
            }
            if (iappack == "iappack10")
            {
                cash = "6";
                itemName = "valuePack1";
                itemNum = "1";
                soul = "10";
            }
            if (iappack == "iappack11")
            {
                cash = "18";
                itemName = "valuePack2";
                itemNum = "1";
                soul = "20";
            }
            if (iappack == "iappack12")
            {
                cash = "30";
                itemName = "valuePack3";
                itemNum = "1";
                soul = "60";
            }
            
            if(iappack == "iapdoubler"){
                cash = "18";
                itemName = "doubleGold";
                itemNum = "1";
            }

            if(globalData.serverurl == "0") {
                GameObject.Find("globalData").SendMessage("getServerUrl");
                yield return new WaitForSeconds(0.5f);
            }
            string acountid = globalData.uid + "@" + globalData.platform + "." + globalData.login_channel + ".win.game.example";
            // y carries soul, b and f a fixed "0", c the cash, o the decoded evilness value, n the
            // order id, gd the item count and in the item name. Both p and e carry pay_channel.
            string url = string.Format("{0}/PayLog?a={1}&r={2}&m={3}&u={4}&p={5}&y={6}&b={7}&c={8}&o={9}&f={10}&e={11}&n={12}&gd={13}&in={14}&ac={15}", globalData.serverurl, 
                                       globalData.app_channel, globalData.aid, globalData.mac, globalData.udid, 
                                       globalData.pay_channel, soul, "0",cash, globalData.Decryptionnum(Game.evilness),"0", globalData.pay_channel, orderId, itemNum, itemName, acountid);
            if(globalData.md5code != string.Empty)
            {
                url = string.Format("{0}/PayLog?a={1}&r={2}&m={3}&u={4}&p={5}&y={6}&b={7}&c={8}&o={9}&f={10}&e={11}&n={12}&gd={13}&in={14}&ac={15}&md={16}", globalData.serverurl, 
                                    globalData.app_channel, globalData.aid, globalData.mac, globalData.udid, 
                                    globalData.pay_channel, soul, "0",cash, globalData.Decryptionnum(Game.evilness),"0", globalData.pay_channel, orderId, itemNum, itemName, acountid, globalData.md5code);
            }
            Debug.Log("PayLog url=" + url);
            WWW www = new WWW(url);
            yield return www;
            // The reply is only logged. A failed request is not retried and does not skip the step
            // below.
            if (string.IsNullOrEmpty (www.error)) {
                Debug.Log("PayLog?return=" + www.text);
            }
            // For the three value packs, the salesPackage Button is sent packageCount with the
            // item id once the request has finished, whether or not it succeeded.
            if(iappack == "iappack10" || iappack == "iappack11" || iappack == "iappack12")
            {
                GameObject disableLoad = GameObject.Find("salesPackage");
                if(disableLoad != null)
                {
                    disableLoad.transform.FindChild("Button").SendMessage("packageCount",iappack);
                }
            }
        }

        /// <summary>
        /// Posts an order's details together with the SDK identity to a fixed payment-result
        /// address and logs whether the reply's ret equals 1. Nothing else is changed.
        /// </summary>
        IEnumerator validateMpayResult(NtOrderInfo order)
        {

            log("validateMpayResult");

            WWWForm form = new WWWForm();

            string channel_name = SdkU3d.getChannel();
            // UIN and platform are used here with no null default, and a missing DEVICE_ID becomes
            // "iphone".
            string username = SdkU3d.getPropStr("UIN") + "@" + SdkU3d.getPlatform() + "." + channel_name + ".win.game.example";
            string deviceId = (SdkU3d.getPropStr("DEVICE_ID") != null) ? SdkU3d.getPropStr("DEVICE_ID") : "iphone";

            form.AddField("channel", channel_name);
            form.AddField("platform", SdkU3d.getPlatform());
            form.AddField("app_channel", channel_name + "_appchannel");

            form.AddField("gameid", "g0");
            form.AddField("hostnum", "600");
            form.AddField("userip", "127.0.0.1");
            form.AddField("username", username);
            form.AddField("unum", username);
            form.AddField("aid", "123456789");
            form.AddField("sessionid", SdkU3d.getPropStr("SESSION"));
            form.AddField("devname", deviceId);
            form.AddField("channel_gameid", "g0");

            form.AddField("sn", order.orderId);
            form.AddField("goodsid", order.productId);
            form.AddField("goodsinfo", order.orderDesc);
            form.AddField("goodscount", order.productCount);
            // Both originalmoney and ordermoney send the current price, which concatenation turns
            // into a string.
            form.AddField("originalmoney", order.productCurrentPrice + string.Empty);
            form.AddField("ordermoney", order.productCurrentPrice + string.Empty);
            // amount is productCount times 10; e.g. a count of 3 sends 30.
            form.AddField("amount", order.productCount * 10);
            form.AddField("currency", "CNY");
            form.AddField("uinistest", 1);
            string postUrl = "http://203.0.113.11:7660/mp/mpay_result";

            WWW www = new WWW(postUrl, form);
            yield return www;
            string errorRet = string.Empty;

            if (!string.IsNullOrEmpty(www.error))
            {
                errorRet = "WWW error: " + www.error + "content: " + www.text;
                log(errorRet);
            }
            else
            {
                JsonData jsonNode = JsonMapper.ToObject(www.text);
                log("validateMpayResult " + www.text);
                int code = (int)jsonNode["ret"];
                // Only ret 1 counts as success; every other value logs a failure.
                switch (code)
                {
                    case 1:
                        log("jfOrder OK!");
                        yield break;
                    default:
                        log("jfOrder fail!");
                        break;
                }
            }

        }

        /**
         * 回调：继续游戏
         */
        private void OnContinue(int code, string msg)
        {
            log(string.Format("CallbackMessage - OnContinue: code={0}, msg={1}", code, msg));
        }

        /**
         * 回调：退出游戏
         */
        private void OnExitView(int code, string msg)
        {
            log(string.Format("CallbackMessage - OnExitView: code={0}, msg={1}", code, msg));
            // The SDK's exit runs before Application.Quit. In the Unity editor Quit does nothing,
            // so only the SDK call takes effect there.
            SdkU3d.exit();
            Application.Quit();
        }

        /**
         * 回调：好友列表查询结果
         */
        private void OnQueryFriendList(int code, JsonData data)
        {
            // Builds one JSON line per account by repeated string concatenation, then logs the
            // whole list together with the result code.
            List<AccountInfo> friendlist = AccountInfo.ListFromJsonData(data);
            string list = string.Empty;
            foreach (AccountInfo ac in friendlist)
            {
                list += ac.toJsonData().ToJson() + "\n";
            }

            log(string.Format("CallbackMessage - OnQueryFriendList: code={0}, FriendList={1}", code, list));
        }

        /**
         * 回调：可邀请对象查询结果
         */
        private void OnQueryAvailablesInvitees(int code, JsonData data)
        {
            List<AccountInfo> friendlist = AccountInfo.ListFromJsonData(data);
            string list = string.Empty;
            foreach (AccountInfo ac in friendlist)
            {
                list += ac.toJsonData().ToJson() + "\n";
            }

            log(string.Format("CallbackMessage - OnQueryAvailablesInvitees: code={0}, FriendList={1}", code, list));
        }

        /**
         * 回调：查询自己账户结果
         */
        private void OnQueryMyAccount(int code, JsonData data)
        {
            // The single account in data is parsed and turned back into JSON only for logging.
            log(string.Format("CallbackMessage - OnQueryMyAccounts: code={0}, FriendList={1}", code, AccountInfo.fromJsonData(data).toJsonData().ToJson()));

        }

        /**
         * 回调：申请游戏好友结果
         */
        private void OnApplyFriend(int code, bool result)
        {
            log(string.Format("CallbackMessage - OnApplyFriend: code={0}, msg={1}", code, result));
        }

        /**
         * 回调：通知账户是否数据更新成功
         */
        private void OnIsDarenUpdated(int code, bool result)
        {
            log(string.Format("CallbackMessage - OnIsDarenUpdated: code={0}, msg={1}", code, result));
        }

        /**
         * 回调：查询排行榜
         */
        private void OnQueryRank(int code, JsonData data)
        {
            List<AccountInfo> friendlist = AccountInfo.ListFromJsonData(data);
            string list = string.Empty;
            foreach (AccountInfo ac in friendlist)
            {
                list += ac.toJsonData().ToJson() + "\n";
            }

            log(string.Format("CallbackMessage - OnQueryRank: code={0}, FriendList={1}", code, list));
        }

        /// <summary>
        /// Every message goes to the Unity console and, through SendMessageUpwards, to a setMessage
        /// method on this object or its parents. With the default options, Unity logs an error when
        /// no receiver exists.
        /// </summary>
        private void log(string msg)
        {
            Debug.Log(msg);
            this.SendMessageUpwards("setMessage", msg);
        }

        /**
          * NT_NOTIFICATION_ 接收到的各种notification，做出相应的处理。
          * 调试log
          */
        private void NT_NOTIFICATION_REGISTER()
        {
            // Each NT_NOTIFICATION_ handler writes its name with Debug.Log and then again through
            // log, so the text shows up twice in the console.
            Debug.Log("NT_NOTIFICATION_REGISTER");
            string debuginfo = "NT_NOTIFICATION_REGISTER" + "\n";
            log(debuginfo);
        }

        private void NT_NOTIFICATION_LOGIN()
        {
            Debug.Log("NT_NOTIFICATION_LOGIN");
            // The session is masked. UID and UserName come straight from the SDK properties, and a
            // null value prints as empty.
            string debuginfo = "NT_NOTIFICATION_LOGIN" + "\n"
                + "UID:" + SdkU3d.getPropStr("UIN") + "\n"
                + "UserName:" + SdkU3d.getPropStr("USR_NAME") + "\n"
                + "Session:" + "***" + "\n";
            log(debuginfo);
        }

        private void NT_NOTIFICATION_LOGOUT()
        {
            Debug.Log("NT_NOTIFICATION_LOGOUT");
            string debuginfo = "NT_NOTIFICATION_LOGOUT" + "\n";
            log(debuginfo);
        }

        private void NT_NOTIFICATION_CLOSE_MANAGERVIEW()
        {
            Debug.Log("NT_NOTIFICATION_CLOSE_MANAGERVIEW");
            string debuginfo = "NT_NOTIFICATION_CLOSE_MANAGERVIEW" + "\n";
            log(debuginfo);
        }

        private void NT_NOTIFICATION_CLOSE_PAYVIEW()
        {
            Debug.Log("NT_NOTIFICATION_CLOSE_PAYVIEW");
            string debuginfo = "NT_NOTIFICATION_CLOSE_PAYVIEW" + "\n";
            log(debuginfo);
        }

        private void NT_NOTIFICATION_CLOSE_PAUSEVIEW()
        {
            Debug.Log("NT_NOTIFICATION_CLOSE_PAUSEVIEWR");
            string debuginfo = "NT_NOTIFICATION_CLOSE_PAUSEVIEWR" + "\n";
            log(debuginfo);
        }

        private void NT_NOTIFICATION_FINISH_INIT()
        {
            Debug.Log("NT_NOTIFICATION_FINISH_INIT");
            string debuginfo = "NT_NOTIFICATION_FINISH_INIT" + "\n";
            log(debuginfo);
        }

    }
}
