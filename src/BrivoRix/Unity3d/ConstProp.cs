/*
 * Holds string keys and integer codes for the SDK layer, with no behaviour of its own. Most string
 * values equal the constant's own name, but there are exceptions: the MODE_* keys carry a FEATURE_
 * prefix, UID and FULL_UID map to UIN and FULL_UIN, and the exchange, splash and SDK-name groups
 * use lowercase values. Callers pass these strings wherever the keys are needed, so editing a
 * value changes the key itself, not just the identifier. UniSDKLogin passes literals equal to the
 * JF_* values to SdkU3d.setPropStr.
 */
namespace BrivoRix.Unity3d
{
    /// <summary>
    /// Every member is const, so each value is copied into the code that references it, and callers
    /// compiled separately must be rebuilt after a value changes.
    /// </summary>
    public class ConstProp
    {
        public const string SDK_NAME = "SDK_NAME";
        public const string CPID = "CPID";
        public const string MERUHANT_ID = "MERUHANT_ID";
        public const string APP_URL_SCHEME = "APP_URL_SCHEME";
        public const string APP_NAME = "APP_NAME";
        public const string APPID = "APPID";
        public const string APP_KEY = "APP_KEY";
        public const string APP_SECRET = "APP_SECRET";
        public const string SERVER_ID = "SERVER_ID";
        /// <summary>
        /// The orientation codes below are the distinct powers of two 1, 2 and 4, so each one
        /// occupies its own bit.
        /// </summary>
        public const string SCR_ORIENTATION = "SCR_ORIENTATION";
        public const int E_SO_PORTRAIT = 1;
        public const int E_SO_LANDSCAPE = 2;
        public const int E_SO_AUTO = 4;

        /// <summary>
        /// 获取/设置付款回调url
        /// </summary>
        public const string PAY_CB_URL = "PAY_CB_URL";
        /// <summary>
        /// Separate key next to PAY_CB_URL, with its own value, so the two are looked up
        /// independently.
        /// </summary>
        public const string PAY_CB_URL_DEBUG = "PAY_CB_URL_DEBUG";

		public const string SDK_UPDATE_CHECK_STRICT = "SDK_UPDATE_CHECK_STRICT";

        /*****************************************
         * UD的状态控制
         *****************************************
         */
        public const string LOGIN_STAT = "LOGIN_STAT";
        /// <summary>
        /// This is the only login-state code defined in this class.
        /// </summary>
        public const int E_LS_NOT_LOGIN = 0;

        /// <summary>
        /// A lowercase session value, unlike the uppercase key names around it.
        /// </summary>
        public const string S_NOT_LOGIN_SESSION = "not_login";
        /// <summary>
        /// 设备ID无效 (标识为不知道)
        /// </summary>
        public const string INVALID_DEVICE_ID = "unknown_device";


        public const float C_MAX_PRICE = 10000; // 单个道具的最大价钱

        /// <summary>
        /// INVALID_UID and PSEUDO_UID hold different values, so a comparison against one never
        /// matches the other.
        /// </summary>
        public const string INVALID_UID = "";
        public const string PSEUDO_UID = "0";
        public const string UID = "UIN";
        public const string FULL_UID = "FULL_UIN";
        public const string DEVICE_ID = "DEVICE_ID";
        public const string USR_NAME = "USR_NAME";
        public const string SESSION = "SESSION";
        public const string GAME_UID = "GAME_UID";
        public const string GAME_NAME = "GAME_NAME";

        /// <summary>
        /// The values of these MODE_* keys begin with FEATURE_ rather than MODE_, so any lookup by
        /// value must use the FEATURE_ spelling.
        /// </summary>
        public const string MODE_HAS_LOGOUT = "FEATURE_HAS_LOGOUT";
        public const string MODE_HAS_MANAGER = "FEATURE_HAS_MANAGER";
        public const string MODE_HAS_PAUSE_VIEW = "FEATURE_HAS_PAUSE_VIEW";
        public const string MODE_EXIT_VIEW = "FEATURE_EXIT_VIEW";
        public const string GAME_ENGINE = "GAME_ENGINE";
        /// <summary>
        /// Integer codes for the GAME_ENGINE key, numbered 0 to 2.
        /// </summary>
        public const int ENGINE_COCOS = 0;
        public const int ENGINE_UNITY3D = 1;
        public const int ENGINE_NEOX = 2;

        public const string ENABLE_EXLOGIN_GUEST = "ENABLE_EXLOGIN_GUEST";
		public const string ENABLE_EXLOGIN_WEIBO = "ENABLE_EXLOGIN_WEIBO";
        // 用户基本信息
        public const string USERINFO_UID = "USERINFO_UID";
        public const string USERINFO_NAME = "USERINFO_NAME";
        public const string USERINFO_GRADE = "USERINFO_GRADE";
        public const string USERINFO_HOSTID = "USERINFO_HOSTID";
        public const string USERINFO_HOSTNAME = "USERINFO_HOSTNAME";
        public const string USERINFO_BALANCE = "USERINFO_BALANCE";
        public const string USERINFO_VIP = "USERINFO_VIP";
        public const string USERINFO_ORG = "USERINFO_ORG";
        public const string USERINFO_DATATYPE = "USERINFO_DATATYPE";


        public const string IS_ANTI_ADDICTION = "IS_ANTI_ADDICTION";
        public const string FORUM_URL = "FORUM_URL";
        public const string FORUM_TITLE = "FORUM_TITLE";
        public const string ORIGIN_GUEST_UID = "ORIGIN_GUEST_UID";

        // 交易所
        public const string CURRENCY = "currency";
        /// <summary>
        /// This group holds lowercase values, like SPLASH_COLOR below, unlike most keys in the
        /// class.
        /// </summary>
        public const string RATE = "rate";
        public const string APP_DATA = "app_data";

        public const string SPLASH_COLOR = "splash_color";

        public const string FLOAT_BTN_POS = "FLOAT_BTN_POS";
        /// <summary>
        /// The position codes for FLOAT_BTN_POS run contiguously from 1 to 8, and 0 is not among
        /// them.
        /// </summary>
        public const int FLOAT_BTN_POS_LEFT_TOP = 1;
        public const int FLOAT_BTN_POS_LEFT_CENTER = 2;
        public const int FLOAT_BTN_POS_LEFT_BOTTOM = 3;
        public const int FLOAT_BTN_POS_RIGHT_TOP = 4;
        public const int FLOAT_BTN_POS_RIGHT_CENTER = 5;
        public const int FLOAT_BTN_POS_RIGHT_BOTTOM = 6;
        public const int FLOAT_BTN_POS_CENTER_TOP = 7;
        public const int FLOAT_BTN_POS_CENTER_BOTTOM = 8;

		public const string QUERY_RANK_LIMIT = "QUERY_RANK_LIMIT";

        public const string PAYTYPE = "PAYTYPE";
        public const string PAYCODE = "PAYCODE";

        /// <summary>
        /// 游戏内部换号的标记。任何登录获得的Dict，标记后，都认为是内部换号
        /// </summary>
        public const string GAME_INNER_SWITCH_USER = "GAME_INNER_SWITCH_USER";

        public const string CPCODE = "CPCODE";

        public const string CREATE_ROLE = "CREATE_ROLE";

        public const string DERIVE_CHANNEL = "DERIVE_CHANNEL";

        public const string  JF_GAMEID = "JF_GAMEID";
        public const string  JF_OPEN_LOG_URL = "JF_OPEN_LOG_URL";
        public const string  JF_PAY_LOG_URL = "JF_PAY_LOG_URL";
        public const string  JF_LOG_KEY = "JF_LOG_KEY";

        /// <summary>
        /// Two auth codes, 0 and 1, and no other auth values are defined here.
        /// </summary>
        public const int AUTH_UNLOGIN = 0;
        public const int AUTH_NATIVE = 1;



        /// <summary>
        /// Callback type names: this group covers init, login, logout, leaving, order check,
        /// continue and exit view, and the next group covers friend, account, invite and rank
        /// queries.
        /// </summary>
        public const string CALLBACKTYPE_OnFinishInit                  = "OnFinishInit";
        public const string CALLBACKTYPE_OnLoginDone                   = "OnLoginDone";
        public const string CALLBACKTYPE_OnLogoutDone                  = "onLogoutDone";
        public const string CALLBACKTYPE_OnLeaveSdk                    = "OnLeaveSdk";
        public const string CALLBACKTYPE_OnOrderCheck                  = "OnOrderCheck";
        public const string CALLBACKTYPE_OnContinue                    = "OnContinue";
        public const string CALLBACKTYPE_OnExitView                     = "OnExitView";

        public const string CALLBACKTYPE_OnQueryFriendList             = "OnQueryFriendList";
        public const string CALLBACKTYPE_OnQueryAvailablesInvitees     = "OnQueryAvailablesInvitees";
        public const string CALLBACKTYPE_OnQueryMyAccount              = "OnQueryMyAccount";
        public const string CALLBACKTYPE_OnApplyFriend                 = "OnApplyFriend";
        public const string CALLBACKTYPE_OnIsDarenUpdated              = "OnIsDarenUpdated";
        public const string CALLBACKTYPE_OnQueryRank                   = "OnQueryRank";

        /// <summary>
        /// Status codes 0, 3, 4 and 5, while 1 and 2 are not defined in this class.
        /// </summary>
        public const int S_PREPARING = 0;
        public const int S_SDK_CHECK_ERR = 3;
        public const int S_GS_CHECKING = 4;
        public const int S_GS_CHECK_OK = 5;

        /// <summary>
        /// Lowercase SDK identifiers, in contrast to the uppercase key names above.
        /// </summary>
        public const string SDK_ZENVALOR = "zenvalor";
        public const string SDK_YIXIN = "yixin";
    }
}
