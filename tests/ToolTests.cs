/*
 * Checks the reader's classroom tools (countdown, stopwatch, score board and the draggable,
 * zoomable tools panel). It also covers UI feedback (sliding icons, click sounds, card
 * highlights), the sound singleton, and the WebTools, GlobalDown and UnityWebRequestMgr download
 * helpers. Clock joins a tool's hour, minute and second texts with colons. Sounds collects the
 * names of sounds logged from the moment it is called, and Set writes private fields by
 * reflection. Reader tests start from EBookTests.OpenBook(0), and Play.Run advances time in small
 * steps so timers and slides are checked at set points.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The classroom tools in the reader, UI feedback, and the download helpers.</summary>
[Collection("Scenes")]
public class ToolTests
{
    const string Tools = "UICanvas/Tools/";

    static string Clock(string tool) => string.Join(":", new[] { "Hour", "Minute", "Second" }.Select(u => Play.Text(Tools + tool + "/Left/Up/" + u)));

    internal static List<string> Sounds()
    {
        var sounds = new List<string>();
        // Each call adds a handler that stays subscribed, so the list gains every sound logged
        // from then on. Substring(13) cuts the "[audio] play " prefix, which is 13 characters.
        Debug.Logged += line => { if (line.StartsWith("[audio] play ")) sounds.Add(line.Substring(13)); };
        return sounds;
    }

    /// <summary>Sets a private serialized field, as the Inspector would.</summary>
    static void Set(object target, string field, object value) => target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);

    /// <summary>Reads the sound singleton in its Awake, before the singleton's own Awake has run.</summary>
    class EarlyReader : MonoBehaviour
    {
        /// <summary>
        /// Only the access to Instance matters; GetType gives the expression a use.
        /// </summary>
        void Awake() => UnitySingleton<AudioSourceSingleton>.Instance.GetType();
    }

    [Fact]
    public void CountdownEditsRunsAndStopsAtZero()
    {
        EBookTests.OpenBook(0);
        const string c = Tools + "Countdown/";
        // Starts at three minutes. HourDown at zero hours stays at zero, so Minute up gives
        // 00:04:00.
        Assert.Equal("00:03:00", Clock("Countdown"));
        Play.Do("click " + c + "Left/Down/HourDown", "click " + c + "Left/Up/Minute");
        Assert.Equal("00:04:00", Clock("Countdown"));
        // While running, the Minute up click is ignored, and 1.2 s later 00:04:00 has ticked to
        // 00:03:59.
        Play.Do("click " + c + "Right/Play", "click " + c + "Left/Up/Minute");
        Play.Run(1.2f, 0.05f);
        Assert.Equal("00:03:59", Clock("Countdown"));
        Play.Do("click " + c + "Right/Pause");
        // Two seconds paused leave the time unchanged.
        Play.Run(2, 0.05f);
        Assert.Equal("00:03:59", Clock("Countdown"));

        Play.Do("click " + c + "Right/Reset");
        Assert.Equal("00:03:00", Clock("Countdown"));
        // From 00:03:00, three MinuteDown give zero. SecondDown at zero leaves it there, and
        // Second up makes 00:00:01.
        Play.Do("click " + c + "Left/Down/MinuteDown", "click " + c + "Left/Down/MinuteDown", "click " + c + "Left/Down/MinuteDown", "click " + c + "Left/Down/SecondDown", "click " + c + "Left/Up/Second");
        Assert.Equal("00:00:01", Clock("Countdown"));
        // Collecting starts just before Play, so the sounds are Play's click, one tick and the end
        // sound. The clock stops at zero.
        List<string> sounds = Sounds();
        Play.Do("click " + c + "Right/Play");
        Play.Run(3, 0.05f);
        Assert.Equal("00:00:00", Clock("Countdown"));
        Assert.Equal(new[] { "click", "tick", "over" }, sounds);
    }

    [Fact]
    public void StopwatchCountsUpPausesAndResets()
    {
        EBookTests.OpenBook(0);
        Play.Do("click " + Tools + "Stopwatch/Right/Play");
        // After 2.4 s only whole seconds show: 00:00:02.
        Play.Run(2.4f, 0.05f);
        Assert.Equal("00:00:02", Clock("Stopwatch"));
        Play.Do("click " + Tools + "Stopwatch/Right/Pause");
        Play.Run(2, 0.05f);
        Assert.Equal("00:00:02", Clock("Stopwatch"));
        Play.Do("click " + Tools + "Stopwatch/Right/Reset");
        Assert.Equal("00:00:00", Clock("Stopwatch"));
    }

    [Fact]
    public void ScoreBoardWrapsAtBothEnds()
    {
        EBookTests.OpenBook(0);
        Func<string> score = () => Play.Text(Tools + "Scoring/score/ten/Text") + Play.Text(Tools + "Scoring/score/bit/Text");
        // Minus at 00 stays 00. Ninety-nine Adds reach 99, and one more wraps to 00.
        Play.Do("click " + Tools + "Scoring/Minus");
        Assert.Equal("00", score());
        Enumerable.Range(0, 99).ToList().ForEach(i => Play.Do("click " + Tools + "Scoring/Add"));
        Assert.Equal("99", score());
        Play.Do("click " + Tools + "Scoring/Add");
        Assert.Equal("00", score());
        // Reset returns the score to 00.
        Play.Do("click " + Tools + "Scoring/Add", "click " + Tools + "Scoring/Reset");
        Assert.Equal("00", score());
    }

    [Fact]
    public void PanelDragsWithinBoundsAndZooms()
    {
        EBookTests.OpenBook(0);
        Transform panel = Player.Find(Tools.TrimEnd('/')).transform;
        // A drag moves the panel by the pointer's offset.
        Play.Do("drag UICanvas/Tools 100 50");
        Assert.Equal(new Vector3(100, 50, 0), panel.localPosition);
        // A far drag stops at the panel's bounds, here 615 and -470.
        Play.Do("drag UICanvas/Tools 2000 -2000");
        Assert.Equal(new Vector3(615, -470, 0), panel.localPosition);

        // With two touches down the drag is ignored and the position holds. The touches are
        // cleared afterwards.
        Input.touches = new[] { new Touch { position = new Vector2(0, 0) }, new Touch { position = new Vector2(50, 0) } };
        Player.Frame();
        Play.Do("drag UICanvas/Tools -100 0");
        Input.touches = new Touch[0];
        Assert.Equal(new Vector3(615, -470, 0), panel.localPosition);

        // With isHorizontal only x moves, by the pointer's offset from the press.
        Player.Frame();
        Drag_panel drag = panel.GetComponent<Drag_panel>();
        Set(drag, "isHorizontal", true);
        // The press is at +30,+20 and the drag reaches -70,+60. x moves by -100, from 615 to 515,
        // and the 40 on y is dropped.
        drag.OnPointerDown(new PointerEventData { position = (Vector2)panel.position + new Vector2(30, 20) });
        drag.OnDrag(new PointerEventData { position = (Vector2)panel.position + new Vector2(-70, 60) });
        Assert.Equal(new Vector3(515, -470, 0), panel.localPosition);

        // Scroll 0.2 gives a scale of 1.2, and scroll 2 leaves it at 1.2.
        Play.Do("scroll 0.2");
        Assert.Equal(1.2f, panel.localScale.x, 3);
        Play.Do("scroll 2");
        Assert.Equal(1.2f, panel.localScale.x, 3);
        // The pinch from 100 to 150 then gives 1.7.
        Play.Do("pinch 100 150");
        Assert.Equal(1.7f, panel.localScale.x, 3);
    }

    [Fact]
    public void FeedbackHighlightsSlidesAndClicksUnlessMuted()
    {
        StartTests.LogIn(Play.Server);
        // A click slides the icons to x -120 within 0.3 s; exit slides them back to 0.
        Play.Do("click Canvas/GlobalSet/GlobalIcons");
        Play.Run(0.3f, 0.05f);
        Assert.Equal(-120f, Player.Find("Canvas/GlobalSet/GlobalIcons").GetComponent<RectTransform>().anchoredPosition.x);
        Play.Do("exit Canvas/GlobalSet/GlobalIcons");
        Play.Run(0.3f, 0.05f);
        Assert.Equal(0f, Player.Find("Canvas/GlobalSet/GlobalIcons").GetComponent<RectTransform>().anchoredPosition.x);

        // A panel sliding on y alone shows again after a reset.
        MyUIEvent icons = Player.Find("Canvas/GlobalSet/GlobalIcons").GetComponent<MyUIEvent>();
        // The fields are set by reflection as the Inspector would. After click, exit and click, y
        // is at the 50 target again.
        Set(icons, "moveX", false);
        Set(icons, "moveY", true);
        Set(icons, "targetPosition", new Vector2(0, 50));
        foreach (string command in new[] { "click", "exit", "click" })
        {
            Play.Do(command + " Canvas/GlobalSet/GlobalIcons");
            Play.Run(0.3f, 0.05f);
        }
        Assert.Equal(50f, icons.GetComponent<RectTransform>().anchoredPosition.y);

        // Three clicks are heard up to the Resolution tab. With IsMute set, the next two presses
        // add nothing.
        List<string> sounds = Sounds();
        Play.Do("click Canvas/First/Buttons/MeButton");
        Play.Run(0.1f, 0.05f);
        Play.Do("click Canvas/MineInfo/MineInfo/Tabs/Resolution");
        Assert.Equal(new[] { "click", "click", "click" }, sounds);
        GlobalManager.Instance.IsMute = true;
        Play.Do("click Canvas/MineInfo/MineInfo/Tabs/About", "click Canvas/First/Buttons/MeButton");
        // IsMute is cleared before the check so later tests still hear sounds.
        GlobalManager.Instance.IsMute = false;
        Assert.Equal(3, sounds.Count);

        // A one-entry result is set before ResultScene loads.
        WELVEVIO.GameRunData.SetResult(new List<WELVEVIO.ResultData> { new WELVEVIO.ResultData("Amy") });
        SceneManager.LoadScene("ResultScene");
        Play.Run(0.1f, 0.05f);
        // Entering a card sets its image alpha to 0.3, and exiting sets it to 0.
        Play.Do("enter Canvas/Cards/#1");
        Assert.Equal(0.3f, Player.Find("Canvas/Cards/#1").GetComponent<Image>().color.a);
        Play.Do("exit Canvas/Cards/#1");
        Assert.Equal(0f, Player.Find("Canvas/Cards/#1").GetComponent<Image>().color.a);
    }

    [Fact]
    public void SoundSingletonAwakesAfterAnEarlyReadAndEndsEachStopOnce()
    {
        Play.Open("Login");
        var holder = new GameObject("holder");
        // holder stays inactive while both components are added, so both Awakes run on activation,
        // EarlyReader's first.
        holder.SetActive(false);
        holder.AddComponent<EarlyReader>();
        AudioSourceSingleton sound = holder.AddComponent<AudioSourceSingleton>();
        holder.SetActive(true);
        Player.Frame();
        // The singleton must still be this live component after the early read.
        Assert.True(sound != null && UnitySingleton<AudioSourceSingleton>.Instance == sound);

        int stops = 0;
        AudioClip click = Resources.Load<AudioClip>("Audios/click");
        // PlaySounds follows at once, yet the stop callback given to PlaySound runs exactly once.
        sound.PlaySound(click, null, () => stops++);
        sound.PlaySounds(new List<AudioClip> { click, click });
        Play.Run(1, 0.05f);
        Assert.Equal(1, stops);
    }

    [Fact]
    public void BigFileDownloadKeepsAnErrorOutOfTheFile()
    {
        Play.Open("Login");
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        // A raw TCP server on a free loopback port reads the request line and skips headers up to
        // the blank line. It answers HEAD with 200 and length 10, and anything else with 500 and a
        // five-byte body.
        Task.Run(() =>
        {
            while (true)
            {
                using TcpClient client = listener.AcceptTcpClient();
                var reader = new StreamReader(client.GetStream());
                bool head = reader.ReadLine().StartsWith("HEAD");
                while (reader.ReadLine() != "")
                {
                }
                string reply = head ? "200 OK\r\nContent-Length: 10\r\nConnection: close\r\n\r\n" : "500 Internal Server Error\r\nContent-Length: 5\r\nConnection: close\r\n\r\nerror";
                client.GetStream().Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + reply));
            }
        });
        string file = Path.Combine(Play.Data, "downloads", "broken.ab");
        bool done = false;
        string error = null;
        // The HTTP error is expected in the log instead of a done callback.
        Debug.Logged += line => { if (line.StartsWith("[error] HTTP")) error = line; };
        GlobalDown.Get.StartCoroutine(WebTools.DownLoadBigFile("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/big.ab", file, () => done = true, true));
        Play.Until(() => done || error != null);
        listener.Stop();
        Assert.False(done);
        // The file must exist but stay empty, with none of the error body written into it.
        Assert.Equal(0, new FileInfo(file).Length);
    }

    [Fact]
    public void DownloadHelpersFetchPostAndResume()
    {
        StandInServer server = Play.Server;
        Play.Open("Login");
        string url = "https://files.example/TKPC/book.ab";
        // The expected bundle bytes are fetched straight from the server address.
        byte[] book = new System.Net.Http.HttpClient().GetByteArrayAsync(server.Address + "/TKPC/book.ab").Result;
        string dir = Path.Combine(Play.Data, "downloads");
        Directory.CreateDirectory(dir);

        var progress = new List<float>();
        bool? done = null;
        // DownFile reports success through the bool callback and progress through the float one;
        // at least one progress value must arrive.
        GlobalDown.Get.DownFile(url, Path.Combine(dir, "a.ab"), ok => done = ok, progress.Add);
        Play.Until(() => done != null);
        Assert.True(done.Value && progress.Count > 0);
        Assert.Equal(book, File.ReadAllBytes(Path.Combine(dir, "a.ab")));

        Slider slider = new GameObject("slider").AddComponent<Slider>();
        Image image = new GameObject("image").AddComponent<Image>();
        image.fillAmount = 0;
        // DownLoadFile accepts either a Slider or an Image as its progress display. Both run at
        // once, and the test waits for both files.
        GlobalDown.Get.StartCoroutine(WebTools.DownLoadFile(url, Path.Combine(dir, "b.ab"), slider, ok => done = ok));
        GlobalDown.Get.StartCoroutine(WebTools.DownLoadFile(url, Path.Combine(dir, "c.ab"), image, ok => done = ok));
        Play.Until(() => File.Exists(Path.Combine(dir, "b.ab")) && File.Exists(Path.Combine(dir, "c.ab")));
        // NowDownFile on a missing file calls back false before returning, so done is read without
        // waiting.
        WebTools.NowDownFile("https://files.example/TKPC/missing.ab", Path.Combine(dir, "d.ab"), ok => done = ok);
        Assert.False(done.Value);

        string text = null;
        // LoadData also hands back its text before returning.
        WebTools.LoadData("https://files.example/TKPC/VersionData.json", s => text = s);
        Assert.Contains("\"book\"", text);
        text = null;
        // A post carrying only the account is answered with errorid 12.
        GlobalDown.Get.StartCoroutine(WebTools.SendData("https://api.example/tk_api_ai.php?action=userLogin", new Dictionary<string, string> { { "account", "t01" } }, s => text = s));
        Play.Until(() => text != null);
        Assert.Equal(12, ToolFunManager.Instance.GetWebRequestIntValue(new[] { "errorinfo", "errorid" }, text));

        string big = Path.Combine(dir, "big.ab");
        // Half the bundle is written first, and DownLoadBigFile must complete it to the full
        // bytes.
        File.WriteAllBytes(big, book.Take(book.Length / 2).ToArray());
        bool resumed = false;
        GlobalDown.Get.DownLoadBigFile(url, big, () => resumed = true);
        Play.Until(() => resumed);
        Assert.Equal(book, File.ReadAllBytes(big));

        bool copied = false;
        UnityWebRequestMgr.Instance.CopyFile(big, "file://" + Path.Combine(dir, "copy.ab"), uwr => copied = uwr.error == null);
        Play.Until(() => copied);
        Assert.Equal(book, File.ReadAllBytes(Path.Combine(dir, "copy.ab")));
    }
}
