/*
 * Loads the Boot level and lets Host.LevelBuilder add each level's components as that level loads,
 * then steps until globalData.numid is filled, which marks the end of login. The constructor sets
 * the server URL and data folder, resets the host and prefs, and blanks serverurl and numid, so
 * the wait cannot pass on values left from earlier tests. The test expects to end on TitleScreen
 * with a stored aid pref and the login level's objects still present.
 */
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

    [Fact]
    public void BootChain_ReachesTitleScreen_SdkInitialisedAndLoggedIn()
    {
        Host.LevelBuilder = level =>
        {
            if (level == "Boot") CastleFixture.Add<DeviceSetup>("DeviceSetup");
            if (level == "TitleCard_Mirenix") CastleFixture.Add<Animation>("TitleCard").gameObject.AddComponent<TitleCard>().animation.Play("TitleCard");
            if (level == "UniSDK")
            {
                // DontDestroy keeps globalData through the later level loads, which the Find check
                // at the end relies on.
                CastleFixture.Add<globalData>("globalData").gameObject.AddComponent<DontDestroy>();
                CastleFixture.Add<BrivoRix.Unity3d.SdkU3dCallbackMessage>("Cube");
                CastleFixture.Add<UniSDKLogin>("UniSDK");
            }
        };
        Application.LoadLevel("Boot");
        ServerFixture.RunUntil(() => globalData.numid != "");

        Assert.Equal("TitleScreen", Application.loadedLevelName);
        Assert.NotEqual("", PlayerPrefs.GetString("aid"));
        Assert.NotEqual("", globalData.numid);
        Assert.True(GameObject.Find("Cube") && GameObject.Find("globalData") && GameObject.Find("UniSDK"));
    }
}
