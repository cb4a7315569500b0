using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

/// <summary>
/// One scene a test process (the game is full of statics): the server stand-in on free ports, the
/// scene built with the start's own code, GAME_HTTP pointing at the server and a fresh GAME_DATA.
/// </summary>
public class GameFixture : IDisposable
{
    public readonly GameServer Server;

    /// <summary>
    /// What the server stand-in logged (its HTTP requests and logins among them).
    /// </summary>
    public readonly List<string> ServerLog = new List<string>();

    public GameFixture()
    {
        string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA", data);
        Server = new GameServer(new ServerOptions
        {
            TcpPort = 0,
            HttpPort = 0,
            Seed = 7,
            StartDiamonds = 5,
            Log = line => { lock (ServerLog) ServerLog.Add(line); }
        });
        Server.Start();
        Environment.SetEnvironmentVariable("GAME_HTTP", "http://127.0.0.1:" + Server.HttpPort);
        Scene.Build();
    }

    public void Dispose()
    {
        Server.Stop();
    }
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<GameFixture>
{
}

/// <summary>
/// The tests share one scene, so they run in the order of their names (T01_..., T02_...), each
/// going on from where the one before left the game.
/// </summary>
public class ByNameOrderer : ITestCaseOrderer
{
    public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
    {
        return testCases.OrderBy(t => t.TestMethod.Method.Name, StringComparer.Ordinal);
    }
}

[Collection("game")]
[TestCaseOrderer("ByNameOrderer", "Game.Tests")]
public partial class GameTests
{
    readonly GameFixture game;

    public GameTests(GameFixture game)
    {
        this.game = game;
    }

    /// <summary>
    /// Runs a console command the way a user types it.
    /// </summary>
    static string Run(string command)
    {
        return EngineConsole.Execute(command);
    }

    string HttpBase
    {
        get { return "http://127.0.0.1:" + game.Server.HttpPort; }
    }

    /// <summary>
    /// Lets the game run until show PATH no longer contains text; returns whether it went.
    /// </summary>
    static bool WaitGone(string path, string text, float seconds = 10)
    {
        return EngineHost.RunUntil(() =>
        {
            Peer.PumpAll();
            return !Run("show " + path).Contains(text);
        }, seconds);
    }

    /// <summary>
    /// How many lines of the server's log contain text.
    /// </summary>
    int ServerLogged(string text)
    {
        lock (game.ServerLog)
        {
            return game.ServerLog.Count(l => l.Contains(text));
        }
    }

    static bool Reported(string text)
    {
        return ReportCount(text) > 0;
    }

    /// <summary>
    /// How many of the stand-ins' reports hold the text.
    /// </summary>
    static int ReportCount(string text)
    {
        lock (EngineHost.Reports)
        {
            return EngineHost.Reports.Count(r => r.Contains(text));
        }
    }

    /// <summary>
    /// Lets the game run until show PATH contains text (or the wait is over), and returns show.
    /// </summary>
    static string WaitShow(string path, string text, float seconds = 10)
    {
        string shown = "";
        EngineHost.RunUntil(() =>
        {
            Peer.PumpAll();
            shown = Run("show " + path);
            return !shown.StartsWith("error") && shown.Contains(text);
        }, seconds);
        return shown;
    }
}
