using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>The stand-in web server, started on a free loopback port with the given options.</summary>
public sealed class StandInServer : IDisposable
{
    readonly Process process;
    readonly string files = Directory.CreateTempSubdirectory("teacher-app-server-").FullName;

    public string Address { get; }

    public StandInServer(params string[] options)
    {
        var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
        info.ArgumentList.Add(Path.Combine(Play.Root, "stubs/Server/bin/Debug/net10.0/Server.dll"));
        info.ArgumentList.Add("--urls");
        info.ArgumentList.Add("http://127.0.0.1:0");
        info.ArgumentList.Add("--out");
        info.ArgumentList.Add(files);
        foreach (string option in options)
        {
            info.ArgumentList.Add(option);
        }
        process = Process.Start(info);
        string line;
        while ((line = process.StandardOutput.ReadLine()) != null && !line.Contains("listening on"))
        {
        }
        Address = Regex.Match(line ?? "", "http://127.0.0.1:[0-9]+").Value;
        process.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
        Use();
    }

    /// <summary>Points the engine's host setting at this server.</summary>
    public void Use() => Environment.SetEnvironmentVariable("UNITY_WEB_HOST", Address);

    /// <summary>A form post to the API, as another program would send it.</summary>
    public string Post(string action, params (string, string)[] fields)
    {
        using var client = new HttpClient();
        var content = new FormUrlEncodedContent(Array.ConvertAll(fields, f => new System.Collections.Generic.KeyValuePair<string, string>(f.Item1, f.Item2)));
        return client.PostAsync(Address + "/tk_api_ai.php?action=" + action, content).Result.Content.ReadAsStringAsync().Result;
    }

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
        Directory.Delete(files, true);
    }
}

/// <summary>The tests that run scenes share the player and the server, one at a time; the server stops after them.</summary>
[Xunit.CollectionDefinition("Scenes")]
public sealed class SceneTests : Xunit.ICollectionFixture<SceneTests>, IDisposable
{
    public void Dispose() => Play.Stop();
}

/// <summary>Runs the program's scenes on the engine stand-in, driven by the example's commands.</summary>
public static class Play
{
    public static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
    public static readonly string Data = Path.Combine(Path.GetTempPath(), "teacher-app-tests");
    static StandInServer server;

    [ModuleInitializer]
    internal static void Init()
    {
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Data);
        Engine.AssetsPath = Path.Combine(Root, "Assets");
    }

    /// <summary>The shared server with its default settings.</summary>
    public static StandInServer Server
    {
        get
        {
            server = server ?? new StandInServer();
            server.Use();
            return server;
        }
    }

    /// <summary>A fresh start of the player on a scene, run until its Start; fresh=true also forgets saved data.</summary>
    public static void Open(string scene, bool fresh = false)
    {
        if (fresh && Directory.Exists(Data))
        {
            Directory.Delete(Data, true);
            Directory.CreateDirectory(Data);
        }
        Engine.Reset();
        PhotonStudents.Reset();
        SceneManager.LoadScene(scene);
        Player.Frame();
        Player.Frame();
    }

    /// <summary>Runs frames until the condition holds (fails after 10 seconds).</summary>
    public static void Until(Func<bool> condition)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > 10)
            {
                throw new TimeoutException("condition not reached");
            }
            Thread.Sleep(5);
            Player.Frame();
        }
    }

    /// <summary>Stops the shared server (at the end of the scene tests).</summary>
    public static void Stop() => server?.Dispose();

    /// <summary>Runs the frame loop for that much game time (not real time), in steps of dt.</summary>
    public static void Run(float seconds, float dt = 0.25f)
    {
        for (float t = 0; t < seconds; t += dt)
        {
            Engine.Step(dt);
        }
    }

    public static void Do(params string[] commands) => Array.ForEach(commands, Player.Run);

    public static string Text(string path) => Player.Find(path).GetComponent<Text>().text;

    public static bool Shown(string path) => Player.Find(path).activeInHierarchy;

    /// <summary>The text of the tip once it shows (waiting for it), or null when it is closed.</summary>
    public static string Tip(string waitFor = null)
    {
        Func<string> tip = () => GameObject.Find("TipSingleton")?.transform.Find("Image/DesText").GetComponent<Text>().text;
        if (waitFor != null)
        {
            Until(() => tip()?.Contains(waitFor) == true);
        }
        return tip();
    }
}
