using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// Starts the game-server stand-in (stubs/GameServer, built next to the tests) on a free port and
// points the game at it through GAME_SERVER_URL.
public sealed class ServerFixture : IDisposable
{
    public readonly string Url;
    public readonly int RpcPort;    // the stand-in's RPC side (GAME_RPC_PORT)
    // Each request the stand-in served, as it prints it: "GET /Path?query -> reply".
    public readonly System.Collections.Generic.List<string> Requests = new System.Collections.Generic.List<string>();
    readonly Process process;

    public ServerFixture()
    {
        int port = FreePort();
        Url = "http://127.0.0.1:" + port + "/";
        string dll = Path.Combine(AppContext.BaseDirectory, "GameServer.dll");
        ProcessStartInfo psi = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true };
        psi.ArgumentList.Add(dll);
        psi.ArgumentList.Add(port.ToString());
        RpcPort = FreePort();
        psi.ArgumentList.Add(RpcPort.ToString());
        process = Process.Start(psi);
        ManualResetEventSlim up = new ManualResetEventSlim();
        process.OutputDataReceived += (s, e) =>
        {
            if (e.Data == null) return;
            if (e.Data.Contains("listening")) up.Set();
            lock (Requests) Requests.Add(e.Data);
        };
        process.BeginOutputReadLine();
        if (!up.Wait(TimeSpan.FromSeconds(30)))
            throw new Exception("game-server stand-in did not start");
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", Url);
        Environment.SetEnvironmentVariable("GAME_RPC_HOST", "127.0.0.1");
        Environment.SetEnvironmentVariable("GAME_RPC_PORT", RpcPort.ToString());
    }

    public bool Served(Func<string, bool> match)
    {
        lock (Requests) return Requests.Exists(r => match(r));
    }

    // Frames run while the stand-ins answer; bounded by wall time, as a busy machine answers slowly.
    public static void RunUntil(Func<bool> done)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < 30) { UnityEngine.Host.Step(); Thread.Sleep(2); }
        Assert.True(done());
    }

    public static int FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    public void Dispose()
    {
        if (!process.HasExited) process.Kill();
        process.Dispose();
    }
}

[CollectionDefinition("server")]
public class ServerCollection : ICollectionFixture<ServerFixture> { }
