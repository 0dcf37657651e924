/*
 * Drives the Start scene after a teacher login: home buttons, the personal page with its course
 * card and redeem field, password change, resolution and sound settings, About, the global icons
 * and quit. LogIn makes the given server current, opens Login, signs in through LoginTests.LogIn
 * and waits for Start and its GlobalSet object. OpenPage opens the personal page, waits for the
 * card time text to fill, then picks a tab. Me and Password prefix the paths of the personal page
 * and the password form. Tests that change server data or the password work on a copy or set it
 * back, so later logins with the default password still work.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The Start scene's home, personal page and settings, as the teacher uses them.</summary>
[Collection("Scenes")]
public class StartTests
{
    const string Me = "Canvas/MineInfo/MineInfo/";
    const string Password = "Canvas/MineInfo/ChangePassword/bg/";

    /// <summary>Logs t01 in through the Login scene and waits for the Start scene.</summary>
    public static void LogIn(StandInServer server, string password = "123456")
    {
        server.Use();
        Play.Open("Login");
        LoginTests.LogIn("t01", password);
        // Also waits for GlobalSet, not just the scene name, so clicks on its icons find it.
        Play.Until(() => SceneManager.GetActiveScene().name == "Start" && GameObject.Find("GlobalSet") != null);
    }

    static void OpenPage(string tab)
    {
        Play.Do("click Canvas/First/Buttons/MeButton");
        // The card time text fills from the server's reply, so waiting for it means the page's
        // data has arrived before a tab is clicked.
        Play.Until(() => Player.Find(Me + "SelfInfo/CardTime").GetComponent<Text>().text != "");
        Play.Do("click " + Me + "Tabs/" + tab);
        Player.Frame();
    }

    [Fact]
    public void HomeButtonsOpenTheShelfAndThePersonalPage()
    {
        LogIn(Play.Server);
        Play.Do("click Canvas/First/Buttons/MeButton");
        Assert.True(Play.Shown("Canvas/MineInfo"));
        Play.Do("click Canvas/MineInfo/UnifiedPanelSingleton/Top/BackButton");
        Assert.False(Play.Shown("Canvas/MineInfo"));
        Play.Do("click Canvas/First/Buttons/bookButton");
        // The shelf button leaves Start for the E_BooksStart scene.
        Play.Until(() => SceneManager.GetActiveScene().name == "E_BooksStart");
    }

    [Fact]
    public void PersonalInfoShowsTheAccountAndRefusesCodes()
    {
        LogIn(Play.Server);
        OpenPage("SelfInfo");
        Assert.NotNull(Player.Find(Me + "SelfInfo/AccountInfo/Head/BG/Mask/Image").GetComponent<RawImage>().texture);
        Assert.Equal("Ms Li", Play.Text(Me + "SelfInfo/AccountInfo/GameObject/name"));
        Assert.Equal("t01", Play.Text(Me + "SelfInfo/AccountInfo/GameObject/account"));
        // Compared against the app's own HexToColor, so the test needs no copy of the conversion.
        Assert.Equal(ToolFunManager.Instance.HexToColor("BF7E3B"), Player.Find(Me + "Tabs/About/Text").GetComponent<Text>().color);
        // The expiry is the time stamp from the server data, formatted with ToLongDateString.
        Assert.Equal("课程卡到期时间：" + ToolFunManager.Instance.GetDateTime("1609459200").ToLongDateString(), Play.Text(Me + "SelfInfo/CardTime"));
        Assert.True(Play.Shown(Me + "SelfInfo/Exchange/InputField_ExchangeCode"));
        // An empty code is refused at once. A typed code goes to the server, and its error id
        // appears in brackets.
        Play.Do("click " + Me + "SelfInfo/Exchange/InputField_ExchangeCode/ExchangeBtn");
        Assert.Equal("请输入正确的兑换码", Play.Tip());
        Play.Do("type " + Me + "SelfInfo/Exchange/InputField_ExchangeCode ABC123", "click " + Me + "SelfInfo/Exchange/InputField_ExchangeCode/ExchangeBtn");
        Play.Tip("兑换码错误[13]");
    }

    [Fact]
    public void ValidCourseCardHidesTheRedeemField()
    {
        // The server data is copied to a temp folder and the course card line is edited there, so
        // the shared data stays untouched. The later time stamp makes the card valid.
        string data = Path.Combine(Path.GetTempPath(), "teacher-app-server-data");
        CopyFolder(Path.Combine(Play.Root, "stubs/Server/data"), data);
        string accounts = Path.Combine(data, "accounts.txt");
        File.WriteAllText(accounts, File.ReadAllText(accounts).Replace("tk:1609459200:0", "tk:4102444800:5"));
        using (var server = new StandInServer("--data", data))
        {
            LogIn(server);
            OpenPage("SelfInfo");
            Assert.False(Play.Shown(Me + "SelfInfo/Exchange/InputField_ExchangeCode"));
            Assert.EndsWith(ToolFunManager.Instance.GetDateTime("4102444800").ToLongDateString(), Play.Text(Me + "SelfInfo/CardTime"));
        }
    }

    /// <summary>
    /// Copies every file under from into to, keeping relative paths and creating folders as needed.
    /// Existing files are overwritten, so a rerun into the same temp folder works.
    /// </summary>
    static void CopyFolder(string from, string to)
    {
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target, true);
        }
    }

    [Fact]
    public void ChangedPasswordIsNeededForTheNextLogin()
    {
        LogIn(Play.Server);
        OpenPage("SelfInfo");
        // Editor opens the password form; a frame passes so its fields exist before typing.
        Play.Do("click " + Me + "SelfInfo/AccountInfo/Editor");
        Player.Frame();
        Play.Do("type " + Password + "OldPassword/OldPasswordInput 123456", "type " + Password + "NewPassword/NewPasswordInput 654321", "click " + Password + "Update");
        Play.Tip("密码修改成功");
        Play.Do("click Canvas/TipSingleton/Image/OKButton");
        Assert.False(Play.Shown("Canvas/MineInfo/ChangePassword"));

        // Logging in with the new password shows the change reached the server. The second half
        // sets it back to 123456 for the other tests.
        LogIn(Play.Server, "654321");
        OpenPage("SelfInfo");
        Play.Do("click " + Me + "SelfInfo/AccountInfo/Editor");
        Player.Frame();
        Play.Do("type " + Password + "OldPassword/OldPasswordInput 654321", "type " + Password + "NewPassword/NewPasswordInput 123456", "click " + Password + "Update");
        Play.Tip("密码修改成功");
    }

    [Fact]
    public void PasswordFormMarksItsErrorsAndShowsServerErrors()
    {
        LogIn(Play.Server);
        OpenPage("SelfInfo");
        Play.Do("click " + Me + "SelfInfo/AccountInfo/Editor");
        Player.Frame();
        // Empty fields mark both labels red.
        Play.Do("click " + Password + "Update");
        Assert.Equal("<color=red>*原密码</color>", Play.Text(Password + "OldPassword/Label"));
        Assert.Equal("<color=red>*新密码</color>", Play.Text(Password + "NewPassword/Label"));
        // With "wrong" as the old password only the old label stays red, and no tip is shown.
        Play.Do("type " + Password + "OldPassword/OldPasswordInput wrong", "type " + Password + "NewPassword/NewPasswordInput 654321", "click " + Password + "Update");
        Assert.Equal("<color=red>*原密码</color>", Play.Text(Password + "OldPassword/Label"));
        Assert.Equal("*新密码", Play.Text(Password + "NewPassword/Label"));
        Assert.Null(Play.Tip());

        // A different secretid makes the safekey wrong, and the server answers with error 12. The
        // secret is restored right after the click, before the tip is awaited, so later requests
        // are signed correctly.
        string secret = URLManager.Instance.secretid;
        URLManager.Instance.secretid = "not the secret";
        Play.Do("type " + Password + "OldPassword/OldPasswordInput 123456", "click " + Password + "Update");
        URLManager.Instance.secretid = secret;
        Play.Tip("密码修改失败[12]");
        Assert.True(Play.Shown("Canvas/MineInfo/ChangePassword"));
    }

    [Fact]
    public void ResolutionAndSoundSettingsApply()
    {
        LogIn(Play.Server);
        OpenPage("Resolution");
        string list = Me + "Resolution/ResolutionList/Viewport/Content/";
        // Windowed at the login size, the resolution button and list row #2 are disabled.
        Assert.False(Player.Find(list + "#2").GetComponent<Toggle>().interactable);
        Assert.False(Player.Find(Me + "Resolution/Resolution/ResolutionButton").GetComponent<Button>().interactable);
        var loginSize = (Screen.width, Screen.height, false);
        // _FullScreen switches to windowed and keeps the current size.
        Play.Do("click Canvas/GlobalSet/GlobalIcons/_FullScreen");
        Assert.Equal(loginSize, (Screen.width, Screen.height, Screen.fullScreen));

        // The FullScreen toggle makes the resolution button usable. Row #1 is 1600*900, and
        // choosing it closes the list.
        Play.Do("click " + Me + "Resolution/FullScreen/Toggle", "click " + Me + "Resolution/Resolution/ResolutionButton", "click " + list + "#1");
        Assert.Equal("1600*900", Play.Text(Me + "Resolution/Resolution/ResolutionButton/Label"));
        Assert.False(Play.Shown(Me + "Resolution/ResolutionList"));
        // The sound toggle takes effect at once; the resolution waits for SaveSet.
        Play.Do("click " + Me + "Resolution/AudioEffiect/Toggle");
        Assert.True(GlobalManager.Instance.IsMute);
        Play.Do("click " + Me + "Resolution/SaveSet");
        // After SaveSet the screen is 1600 by 900 and windowed, and the icons offer FullScreen.
        Assert.Equal((1600, 900, false), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.True(Play.Shown("Canvas/GlobalSet/GlobalIcons/FullScreen"));
        Play.Do("click " + Me + "Resolution/AudioEffiect/Toggle");
        Assert.False(GlobalManager.Instance.IsMute);
    }

    [Fact]
    public void AboutShowsTheVersion()
    {
        LogIn(Play.Server);
        // Set before opening so About shows the update line, and cleared afterwards because it is
        // shared.
        GlobalManager.Instance.IsNewVersion = true;
        OpenPage("About");
        Assert.Equal("V1.0.0", Play.Text(Me + "About/version"));
        Assert.Equal("有新版本，请更新后使用", Play.Text(Me + "About/versioninfo"));
        GlobalManager.Instance.IsNewVersion = false;
    }

    [Fact]
    public void GlobalIconsSwapFullScreenAndWindow()
    {
        LogIn(Play.Server);
        // The two icons swap: each click sets the screen mode and shows the other icon.
        Play.Do("click Canvas/GlobalSet/GlobalIcons/_FullScreen");
        Assert.False(Screen.fullScreen);
        Assert.True(Play.Shown("Canvas/GlobalSet/GlobalIcons/FullScreen"));
        Play.Do("click Canvas/GlobalSet/GlobalIcons/FullScreen");
        Assert.True(Screen.fullScreen);
        Assert.True(Play.Shown("Canvas/GlobalSet/GlobalIcons/_FullScreen"));
    }

    [Fact]
    public void QuitLogsOutFirstAndStaysOpenWhenThatFails()
    {
        // A separate server is made current so it can be disposed mid-test.
        var server = new StandInServer();
        LogIn(server);
        Play.Do("click Canvas/GlobalSet/GlobalIcons/Quit");
        Assert.Equal("是否确认退出？", Play.Tip());
        Assert.False(Application.HasQuit);
        // With the server gone before OK the logout fails, and the app is still open half a second
        // later.
        server.Dispose();
        Play.Do("click Canvas/TipSingleton/Image/OKButton");
        Player.Wait(0.5f);
        Assert.False(Application.HasQuit);

        // With the shared server the logout succeeds and the app quits.
        LogIn(Play.Server);
        Play.Do("click Canvas/GlobalSet/GlobalIcons/Quit", "click Canvas/TipSingleton/Image/OKButton");
        Play.Until(() => Application.HasQuit);
    }
}
