/*
 * Runs the mbserverclient calls against the fixture's RPC port, which the constructor passes in
 * through GAME_RPC_PORT, and checks their return codes and hashtable replies. Connect calls
 * reClient, then expects 0 from connect and 1 from connectServer. A login returns the player's
 * table, after which createAvatar succeeds and a record sent with sendRecord can be read back.
 */
using System;
using System.Collections;
using Xunit;

// Job 18: mbserverclient through mbclient, the native client's replacement (libcsharpclientcpp.so) and the
// RPC side of the game-server stand-in.
[Collection("server")]
public class RpcTests
{
    public RpcTests(ServerFixture server)
    {
        Environment.SetEnvironmentVariable("GAME_RPC_PORT", server.RpcPort.ToString());
    }

    static void Connect()
    {
        mbserverclient.reClient();
        Assert.Equal(0, mbserverclient.connect());
        Assert.Equal(1, mbserverclient.connectServer());
    }

    [Fact]
    public void LogInCreateAvatarPingSaveAndGetRecordBack()
    {
        Connect();
        Hashtable me = mbserverclient.login(new Hashtable { { "u", "rpc-player" }, { "s", "sdk-session" } });
        Assert.Equal("rpc-player", me["sdkUid"]);
        Assert.True(mbserverclient.createAvatar());
        Assert.True(mbserverclient.isConnected());
        // sendRecord returns 0. getRecord hands back the same data under "d" and the numbers as
        // longs: 3400 under "g" and 12 under "l".
        Assert.Equal(0, mbserverclient.sendRecord("U0FWRQ==", "7", 12, 3400, 5));
        Hashtable record = mbserverclient.getRecord();
        Assert.Equal("U0FWRQ==", record["d"]);
        Assert.Equal(3400L, record["g"]);
        Assert.Equal(12L, record["l"]);
    }

    [Fact]
    public void WithoutServerConnectFailsAndConnectServerTimesOut()
    {
        // A port with no listener: after reClient, connect returns non-zero and connectServer
        // returns -2.
        Environment.SetEnvironmentVariable("GAME_RPC_PORT", ServerFixture.FreePort().ToString());
        mbserverclient.reClient();
        Assert.NotEqual(0, mbserverclient.connect());
        Assert.Equal(-2, mbserverclient.connectServer());
    }

    [Fact]
    public void LoginWithoutSessionIsRefusedAndGetsNoAvatar()
    {
        Connect();
        // An empty session gives an empty table, and createAvatar then fails.
        Assert.Empty(mbserverclient.login(new Hashtable { { "u", "rpc-player" }, { "s", "" } }));
        Assert.False(mbserverclient.createAvatar());
    }
}
