using System;
using UnityEngine;
using Xunit;

// Job 1: the boot chain, level by level as the code loads them, with the SDK stand-in and the
// game-server stand-in.
[Collection("server")]
public class SceneFlowTests
{
    public SceneFlowTests(ServerFixture server)
    {
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "flow-tests-" + Environment.ProcessId));
        Host.Reset();
        PlayerPrefs.DeleteAll();
        globalData.serverurl = "0";
        globalData.numid = "";
    }

    static T Make<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }

    [Fact]
    public void BootChain_ReachesTitleScreen_SdkInitialisedAndLoggedIn()
    {
        Host.LevelBuilder = level =>
        {
            if (level == "Boot") Make<DeviceSetup>("DeviceSetup");
            if (level == "TitleCard_Mirenix") Make<Animation>("TitleCard").gameObject.AddComponent<TitleCard>().animation.Play("TitleCard");
            if (level == "UniSDK")
            {
                Make<globalData>("globalData").gameObject.AddComponent<DontDestroy>();
                Make<BrivoRix.Unity3d.SdkU3dCallbackMessage>("Cube");
                Make<UniSDKLogin>("UniSDK");
            }
        };
        Application.LoadLevel("Boot");
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();   // the stand-ins answer in wall time
        while (globalData.numid == "" && clock.Elapsed.TotalSeconds < 30) { Host.Step(); System.Threading.Thread.Sleep(2); }

        Assert.Equal("TitleScreen", Application.loadedLevelName);
        Assert.NotEqual("", PlayerPrefs.GetString("aid"));
        Assert.NotEqual("", globalData.numid);
        Assert.True(GameObject.Find("Cube") && GameObject.Find("globalData") && GameObject.Find("UniSDK"));
    }
}
