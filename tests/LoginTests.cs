/*
 * Drives the Login scene with Play commands against a StandInServer. It covers the version check,
 * the teacher login and its refusals, the remembered password and the re-download of a broken
 * bundle. LogIn fills the form and clicks login, and StartTests.LogIn reuses it. Tests that start
 * their own StandInServer end by calling Play.Server.Use(), so the next test talks to the shared
 * server again. GlobalManager.Instance.IsNewVersion is shared state that these tests set and read.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using WELVEVIO;
using Xunit;

/// <summary>The version check and the login, through the Login scene against the stand-in server.</summary>
[Collection("Scenes")]
public class LoginTests
{
    /// <summary>Types the account and password into the Login form and clicks login.</summary>
    public static void LogIn(string account, string password)
    {
        // The three steps run in order in one Do call, because both fields must hold text before
        // the click; a click on empty fields gives the empty-field tip instead.
        Play.Do("type Canvas/BG/account " + account, "type Canvas/BG/password " + password, "click Canvas/BG/loginButton");
    }

    [Fact]
    public void VersionCheckClosesItsTipWhenUpToDate()
    {
        // Points the scene back at the shared server before opening, since other tests here switch
        // servers.
        Play.Server.Use();
        Play.Open("Login");
        // The tip is read right after Open, before any reply; Until then waits for the reply to
        // close it.
        Assert.Equal("正在检查版本号...", Play.Tip());
        Play.Until(() => Play.Tip() == null);
        Assert.False(GlobalManager.Instance.IsNewVersion);

        // 1.0.0 is above 0.9.10: the parts compare as numbers, not as joined digits.
        using (new StandInServer("--lowestVersion", "0.9.10", "--latestVersion", "0.9.10"))
        {
            Play.Open("Login");
            Play.Until(() => Play.Tip() == null);
            Assert.False(GlobalManager.Instance.IsNewVersion);
        }
        // Switches back to the shared server once the using block has disposed the one with the
        // older versions.
        Play.Server.Use();
    }

    /// <summary>
    /// Each row gives server options, the expected tip and whether the tip can be closed. Raising
    /// only latestVersion makes the update optional and sets IsNewVersion. Raising lowestVersion as
    /// well hides CloseButton and leaves IsNewVersion false.
    /// </summary>
    [Theory]
    [InlineData("--latestVersion 1.0.1", "检查到有新版本，是否更新", true)]
    [InlineData("--lowestVersion 1.0.1 --latestVersion 1.0.1", "检查到有新版本，需要更新版本才能使用", false)]
    public void NewerVersionsOfferTheUpdater(string options, string tip, bool canClose)
    {
        // options is split on spaces into separate arguments, so "--latestVersion 1.0.1" becomes
        // two.
        using (var server = new StandInServer(options.Split(' ')))
        {
            // Cleared first so the later assert reflects this run's check, not a flag left by an
            // earlier test.
            GlobalManager.Instance.IsNewVersion = false;
            Play.Open("Login");
            Play.Tip(tip);
            Assert.Equal(canClose, Play.Shown("Canvas/TipSingleton/Image/CloseButton"));
            Assert.Equal(canClose, GlobalManager.Instance.IsNewVersion);
            // Pressing OK goes on from the version tip, and the generic error tip follows.
            Play.Do("click Canvas/TipSingleton/Image/OKButton");
            Play.Tip("出现其他错误");
        }
        Play.Server.Use();
    }

    [Fact]
    public void VersionCheckWithoutServerShowsTheNetworkError()
    {
        // The new server becomes the one the scene talks to, as the using block in the first test
        // relies on. Disposing it at once leaves nothing to answer the check.
        var server = new StandInServer();
        server.Dispose();
        Play.Open("Login");
        Play.Tip("网络出现错误，请检查网络连接情况");
        Play.Server.Use();
    }

    [Fact]
    public void TeacherLoginDownloadsTheBaseBundlesAndOpensStart()
    {
        Play.Server.Use();
        Play.Open("Login", fresh: true);
        LogIn("t01", "123456");
        Play.Until(() => SceneManager.GetActiveScene().name == "Start");
        // The book list bundle must already be loaded once Start is active.
        Assert.NotNull(AssetbundleManager.BookListBundle.LoadAsset<TextAsset>("book_tk.json"));
        // The saved version list is read back to check that book and word were recorded at version
        // "1".
        var saved = JsonUtility.FromJson<ResVerData.VerSionData>(File.ReadAllText(Path.Combine(Constants.SavePath, "VersionData.json")));
        Assert.Equal("1", saved.versions.Find(v => v.name == "book").version);
        Assert.Equal("1", saved.versions.Find(v => v.name == "word").version);
        Assert.True(File.Exists(Path.Combine(URLManager.Instance.E_BookPath, "E_BookVersionData.json")));
    }

    [Fact]
    public void RefusedLoginsShowTheirTips()
    {
        // Kept in a local because the test posts to the server directly further down.
        StandInServer server = Play.Server;
        Play.Open("Login", fresh: true);
        Play.Do("click Canvas/BG/loginButton");
        // Read at once rather than waited for, since the empty-field tip appears on the click
        // itself.
        Assert.Equal("账号或密码不能为空...", Play.Tip());
        LogIn("t01", "654321");
        Play.Tip("登录失败，账号密码错误，请重新输入");
        LogIn("s01", "123456");
        Play.Tip("当前为【学生】账号，不允许登录");

        // The safekey is the MD5 of secretid followed by the seconds time stamp, built with the
        // app's own helpers. The same key and stamp serve all three posts.
        string stamp = ToolFunManager.Instance.GetTimeStamp(true);
        string key = ToolFunManager.Instance.UserMd5(URLManager.Instance.secretid + stamp);
        // This device is logged out first, then t01 logs in from device "other", so the scene's
        // next login finds the account signed in elsewhere.
        server.Post("userLogout", ("safekey", key), ("timestamp", stamp), ("account", "t01"), ("deviceid", SystemInfo.deviceUniqueIdentifier));
        server.Post("userLogin", ("safekey", key), ("timestamp", stamp), ("account", "t01"), ("password", ToolFunManager.Instance.UserMd5("123456")), ("deviceid", "other"));
        LogIn("t01", "123456");
        Play.Tip("该账号已在其他设备登录");
        // Logs the other device out again so later tests can log t01 in.
        server.Post("userLogout", ("safekey", key), ("timestamp", stamp), ("account", "t01"), ("deviceid", "other"));
    }

    [Fact]
    public void RememberedPasswordIsFilledInOnTheNextStart()
    {
        Play.Server.Use();
        Play.Open("Login", fresh: true);
        LogIn("t01", "123456");
        Play.Until(() => SceneManager.GetActiveScene().name == "Start");

        // Reopening Login after a successful login shows both fields filled from the remembered
        // values.
        Play.Open("Login");
        Assert.Equal("t01", Player.Find("Canvas/BG/account").GetComponent<UnityEngine.UI.InputField>().text);
        Assert.Equal("123456", Player.Find("Canvas/BG/password").GetComponent<UnityEngine.UI.InputField>().text);
        // Unticking Remember before logging in makes the next start show an empty password and the
        // toggle off.
        Play.Do("click Canvas/BG/GameObject/Remember_Toggle", "click Canvas/BG/loginButton");
        Play.Until(() => SceneManager.GetActiveScene().name == "Start");

        Play.Open("Login");
        Assert.Equal("", Player.Find("Canvas/BG/password").GetComponent<UnityEngine.UI.InputField>().text);
        Assert.False(Player.Find("Canvas/BG/GameObject/Remember_Toggle").GetComponent<UnityEngine.UI.Toggle>().isOn);
    }

    [Fact]
    public void BrokenOffDownloadIsFetchedAgain()
    {
        Play.Server.Use();
        Play.Open("Login", fresh: true);
        LogIn("t01", "123456");
        Play.Until(() => SceneManager.GetActiveScene().name == "Start");

        // A two-byte file is written over book.ab, so the file exists but is not a complete
        // bundle.
        string book = Path.Combine(Constants.SavePath, "book.ab");
        File.WriteAllBytes(book, new byte[] { 80, 75 });
        // Init runs before SetDownVer and the checks that read the version state. EqualVer false
        // and OneVer true show book marked as an unfinished download.
        ResVerData.Init();
        ResVerData.SetDownVer("book");
        Assert.False(ResVerData.EqualVer("book"));
        Assert.True(ResVerData.OneVer("book"));

        bool done = false;
        // Init reports completion through the callback; afterwards book's versions must match
        // again and the file must load as a bundle.
        AssetbundleManager.Init(() => done = true);
        Play.Until(() => done);
        Assert.True(ResVerData.EqualVer("book"));
        Assert.NotNull(AssetBundle.LoadFromFile(book));
    }
}
