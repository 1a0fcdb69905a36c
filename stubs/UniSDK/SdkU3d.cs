// Stand-in for the mobile SDK's Unity bridge (sign-in and billing). It answers at once through the
// callback object the game names (setCallbackModule), sending OnSdkMsgCallback the JSON that
// SdkU3dCallbackMessage reads: {"callbackType": ..., "code": 0, "data": ...}.
// Settings (environment variables, read when asked): UNISDK_UID, UNISDK_SESSION (the signed-in account),
// UNISDK_PLATFORM, UNISDK_CHANNEL (login channel), UNISDK_PAY_CHANNEL, UNISDK_APP_CHANNEL,
// UNISDK_IMSI_CHANNEL (the SIM's carrier channel), UNISDK_UDID, UNISDK_FEATURES (comma-separated).
// An order is answered NOT paid, unless a caller has set PayNextOrder (used for that one order only).
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace BrivoRix.Unity3d
{
    public static class SdkU3d
    {
        public static bool PayNextOrder = false;

        static string callbackModule;
        static Dictionary<string, string> props = new Dictionary<string, string>();
        internal static Dictionary<string, NtProduct> products = new Dictionary<string, NtProduct>();

        static string Setting(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        static void Callback(string callbackType, JsonData data)
        {
            JsonData msg = new JsonData();
            msg["callbackType"] = callbackType;
            msg["code"] = 0;
            msg["data"] = data;
            GameObject go = (callbackModule != null) ? GameObject.Find(callbackModule) : null;
            if (go == null)
            {
                Debug.Log("SdkU3d: no callback object '" + callbackModule + "' for " + callbackType);
                return;
            }
            go.SendMessage("OnSdkMsgCallback", msg.ToJson());
        }

        public static void setCallbackModule(string name)
        {
            callbackModule = name;
        }

        public static void setPropStr(string key, string value)
        {
            props[key] = value;
        }

        public static string getPropStr(string key)
        {
            string v;
            return props.TryGetValue(key, out v) ? v : null;
        }

        public static void regProduct(string pid, string name, float price, int eRatio, Dictionary<string, string> sdkPids)
        {
            products[pid] = new NtProduct(pid, name, price, eRatio, sdkPids);
        }

        public static void init()
        {
            Callback("OnFinishInit", "init ok");
        }

        public static void ntLogin()
        {
            setPropStr("UIN", Setting("UNISDK_UID", "10001"));
            setPropStr("SESSION", Setting("UNISDK_SESSION", "test-session"));
            setPropStr("DEVICE_ID", getUdid());
            Callback("OnLoginDone", "login ok");
        }

        public static void ntGameLoginSuccess()
        {
            Debug.Log("SdkU3d: game login success for " + getPropStr("UIN"));
        }

        public static void ntCheckOrder(NtOrderInfo order)
        {
            OrderStatus status = OrderStatus.OS_SDK_CHECK_ERR;
            if (order.productId == null || !products.ContainsKey(order.productId)) status = OrderStatus.OS_WRONG_PRODUCT_ID;
            else if (PayNextOrder) status = OrderStatus.OS_SDK_CHECK_OK;
            PayNextOrder = false;

            JsonData data = new JsonData();
            data["productId"] = order.productId;
            data["orderId"] = order.orderId;
            data["orderEtc"] = order.orderEtc;
            data["orderChannel"] = order.orderChannel;
            data["orderDesc"] = order.orderDesc;
            data["orderStatus"] = (int)status;
            data["productCount"] = order.productCount;
            data["productCurrentPrice"] = (double)order.productCurrentPrice;
            Callback("OnOrderCheck", data);
        }

        public static void ntOpenManager()
        {
            Debug.Log("SdkU3d: account manager opened");
        }

        public static void ntOpenExitView()
        {
            Callback("OnExitView", "exit");
        }

        public static void exit()
        {
            Debug.Log("SdkU3d: exit");
        }

        public static bool hasFeature(string feature)
        {
            return Array.IndexOf(Setting("UNISDK_FEATURES", "").Split(','), feature) >= 0;
        }

        public static string getSDKVersion(string channel)
        {
            return "1.0";
        }

        public static string getPlatform()
        {
            return Setting("UNISDK_PLATFORM", "android");
        }

        public static string getChannel()
        {
            return Setting("UNISDK_CHANNEL", ConstProp.SDK_ZENVALOR);
        }

        public static string getAppChannel()
        {
            return Setting("UNISDK_APP_CHANNEL", getChannel());
        }

        public static string getPayChannelByPid(string pid)
        {
            return Setting("UNISDK_PAY_CHANNEL", getChannel());
        }

        public static string getChannelByImsiEx()
        {
            return Setting("UNISDK_IMSI_CHANNEL", Setting("UNISDK_PAY_CHANNEL", getChannel()));
        }

        public static string getUdid()
        {
            return Setting("UNISDK_UDID", "test-udid");
        }
    }
}
