using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using CYLERIX;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the engine's part for the tests as the example does: the example's scenes, its commands
/// and its screen, each test in fresh data folders and, online, against its own server stand-in.
/// </summary>
public static class Play
{
    public static readonly List<string> Printed = new List<string>();
    static GameServer.Server server;

    static Play()
    {
        Scenes.Register();
        EngineHost.Printed += line => { lock (Printed) Printed.Add(line); };
    }

    public static void Start(string scene, bool online = false)
    {
        EngineHost.Reset();
        lock (Printed) Printed.Clear();
        string dir = Directory.CreateTempSubdirectory("game-test").FullName;
        Application.dataPath = Application.persistentDataPath = dir;
        int port = FreePort();
        if (server != null)
            server.Stop();
        server = online ? new GameServer.Server(port) : null;
        server?.Start();
        File.WriteAllText(dir + "/host.txt", "http://127.0.0.1:" + port);
        NLTExtensions.NLT.Default.CurrentLanguage = "en";
        EngineHost.Start(scene);
        Frames(2);
    }

    /// <summary>
    /// Runs the example's commands, letting a dialog's fade (ten frames) finish around each.
    /// </summary>
    public static void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Frames(12);
            Program.Run(command);
        }
        Frames(12);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            EngineHost.Step();
    }

    public static bool Until(Func<bool> condition, float seconds = 10)
    {
        return EngineHost.RunUntil(condition, seconds);
    }

    public static bool Shows(string text)
    {
        return Program.ScreenText().Contains(text);
    }

    public static bool Logged(string text)
    {
        lock (Printed) return Printed.Exists(line => line.Contains(text));
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// <summary>
    /// A second player, logged in through its own Client on the same engine.
    /// </summary>
    public static Client Login(string name)
    {
        var client = new Client();
        bool done = false;
        client.Login(name, () => done = true, error => throw new Exception(error));
        Assert.True(Until(() => done));
        return client;
    }

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
