/*
 * Boots the SDK in the first scene. Awake keeps this object alive across scene loads, registers
 * thirteen products with SdkU3d.regProduct, sets four JF_* string properties, names the callback
 * module and calls SdkU3d.init. Start then begins loading TitleScreen asynchronously and calls
 * ntLogin. Unity runs Awake before Start on the same object, so registration and init come before
 * the login call.
 */
using UnityEngine;
using System.Collections.Generic;
using BrivoRix.Unity3d;

/// <summary>
/// The initial scene that sets up the SDK and loads the title menu
/// </summary>
public class UniSDKLogin : MonoBehaviour {
    private static Payment payment = null;
    void Awake() {
        // Keeps this GameObject alive after TitleScreen replaces the current scene.
        DontDestroyOnLoad(transform.gameObject);

        // Each product gets its own dictionary with the same four channel keys, each mapped to
        // that product's code. Dictionary.Add throws on a repeated key, so each key appears once
        // per map. After the id and name come a price (integer literals convert to float) and the
        // value 100, which is the same for every product.
        Dictionary<string, string> g1 = new Dictionary<string, string>();
        g1.Add("g_10086", "001");
        g1.Add("mm_10086", "MM_PAYCODE_01");
        g1.Add("wo_app", "001");
        g1.Add("play_telecom", "TOOL1");
        SdkU3d.regProduct("com.zenvalor.xegb.iappack1", "捣蛋包裹", 3.0f, 100, g1); 

        Dictionary<string, string> g2 = new Dictionary<string, string>();
        g2.Add("g_10086", "002");
        g2.Add("mm_10086", "MM_PAYCODE_02");
        g2.Add("wo_app", "002");
        g2.Add("play_telecom", "TOOL2");
        SdkU3d.regProduct("com.zenvalor.xegb.iappack2", "狡诈包裹", 6, 100, g2);

        Dictionary<string, string> g3 = new Dictionary<string, string>();
        g3.Add("g_10086", "003");
        g3.Add("mm_10086", "MM_PAYCODE_03");
        g3.Add("wo_app", "003");
        g3.Add("play_telecom", "TOOL3");
        SdkU3d.regProduct("com.zenvalor.xegb.iappack3", "大BOSS包裹", 30, 100, g3);

        Dictionary<string, string> g4 = new Dictionary<string, string>();
        g4.Add("g_10086", "004");
        g4.Add("mm_10086", "MM_PAYCODE_04");
        g4.Add("wo_app", "004");
        g4.Add("play_telecom", "TOOL4");
        SdkU3d.regProduct("com.zenvalor.xegb.iappack4", "邪恶包裹", 6, 100, g4);

        Dictionary<string, string> g5 = new Dictionary<string, string>();
        g5.Add("g_10086", "005");
        g5.Add("mm_10086", "MM_PAYCODE_05");
        g5.Add("wo_app", "005");
        g5.Add("play_telecom", "TOOL5");
        // The id iapdoubler breaks the iappackN numbering. From here on, each iappackN id pairs
        // with the codes for N+1, so iappack5 gets 006 and TOOL6.
        SdkU3d.regProduct("com.zenvalor.xegb.iapdoubler", "加倍器", 18, 100, g5);

        Dictionary<string, string> g6 = new Dictionary<string, string>();
        g6.Add("g_10086", "006");
        g6.Add("mm_10086", "MM_PAYCODE_06");
        g6.Add("wo_app", "006");
        g6.Add("play_telecom", "TOOL6");
        SdkU3d.regProduct("com.zenvalor.xegb.iappack5", "重新捕获公主", 3, 100, g6);

        Dictionary<string, string> g7 = new Dictionary<string, string>();
        g7.Add("g_10086", "007");
        g7.Add("mm_10086", "MM_PAYCODE_07");
        g7.Add("wo_app", "007");
        g7.Add("play_telecom", "TOOL7");
        SdkU3d.regProduct("com.zenvalor.xegb.iappack6", "跳过关卡", 3, 100, g7);

        Dictionary<string, string> g8 = new Dictionary<string, string>();
        g8.Add("g_10086", "008");
        g8.Add("mm_10086", "MM_PAYCODE_08");
        g8.Add("wo_app", "008");
        g8.Add("play_telecom", "TOOL8");
        SdkU3d.regProduct("com.zenvalor.xegb.iappack7", "邪恶导弹", 1, 100, g8);

        Dictionary<string, string> g9 = new Dictionary<string, string>();
        g9.Add("g_10086", "009");
        g9.Add("mm_10086", "MM_PAYCODE_09");
        g9.Add("wo_app", "009");
        g9.Add("play_telecom", "TOOL9");
        SdkU3d.regProduct("com.zenvalor.xegb.iappack8", "超级资源", 1, 100, g9);

        Dictionary<string, string> g10 = new Dictionary<string, string>();
        g10.Add("g_10086", "010");
        g10.Add("mm_10086", "MM_PAYCODE_10");
        g10.Add("wo_app", "010");
        g10.Add("play_telecom", "TOOL10");
        SdkU3d.regProduct("com.zenvalor.xegb.iappack9", "公主护盾", 1, 100, g10);
        
        Dictionary<string, string> g11 = new Dictionary<string, string>();
        g11.Add("g_10086", "011");
        g11.Add("mm_10086", "MM_PAYCODE_11");
        g11.Add("wo_app", "011");
        g11.Add("play_telecom", "TOOL11");
        SdkU3d.regProduct("com.zenvalor.xegb.iappack10", "超值邪恶礼包", 6, 100, g11);

        Dictionary<string, string> g12 = new Dictionary<string, string>();
        g12.Add("g_10086", "012");
        g12.Add("mm_10086", "MM_PAYCODE_12");
        g12.Add("wo_app", "012");
        g12.Add("play_telecom", "TOOL12");
        SdkU3d.regProduct("com.zenvalor.xegb.iappack11", "超值反派礼包", 18, 100, g12);

        Dictionary<string, string> g13 = new Dictionary<string, string>();
        g13.Add("g_10086", "013");
        g13.Add("mm_10086", "MM_PAYCODE_13");
        g13.Add("wo_app", "013");
        g13.Add("play_telecom", "TOOL13");
        SdkU3d.regProduct("com.zenvalor.xegb.iappack12", "终极大恶魔礼包", 30, 100, g13);

        // These keys equal the JF_* constants in ConstProp, and they are set before SdkU3d.init
        // runs.
        SdkU3d.setPropStr("JF_GAMEID", "YOUR_GAME_ID");
        SdkU3d.setPropStr("JF_OPEN_LOG_URL", "http://applog.example:9990/open_log");
        SdkU3d.setPropStr("JF_PAY_LOG_URL", "http://applog.example:9990/pay_log");
        SdkU3d.setPropStr("JF_LOG_KEY", "YOUR_LOG_KEY");
        SdkU3d.setCallbackModule("Cube");

        Debug.Log("====ntInit====");
        // init runs last in Awake, after all products and properties are set.
        SdkU3d.init();
    }

    void Start () {
        // LoadLevelAsync returns at once, so ntLogin starts while the title scene is still
        // loading.
        Application.LoadLevelAsync("TitleScreen");
        SdkU3d.ntLogin();
    }
}
