/*
 * Maps Scenes values to the scene names passed to SceneManager, and maps book type text to
 * BookType without regard to case.
 */
using UnityEngine;
using WELVEVIO;
public class EnumManager : Singleton<EnumManager> {

    public string GetSceneName(Scenes scenes)
    {
        string sceneName = "";
        // Each name is the member's own text; a value outside the enum gives an empty string.
        switch (scenes)
        {
            case Scenes.Login:
                sceneName = "Login";
                break;
            case Scenes.Start:
                sceneName = "Start";
                break;

            case Scenes.PKSet:
                sceneName = "PKSet";
                break;
            case Scenes.SelectGame:
                sceneName = "SelectGame";
                break;
            case Scenes.GameScene:
                sceneName = "GameScene";
                break;
            case Scenes.E_BooksStart:
                sceneName = "E_BooksStart";
                break;
            case Scenes.E_BookMain:
                sceneName = "E_BookMain";
                break;
            case Scenes.Loading:
                sceneName = "Loading";
                break;
        }
        return sceneName;
    }
    public BookType GetBookTypeByString(string value)
    {
        BookType theBookType = BookType.TK;
        // "TKA" and "tka" both give TKA, and unmatched text such as "abc" falls back to TK. A null
        // value throws on ToLower.
        switch (value.ToLower())
        {
            case "tk":
                theBookType = BookType.TK;
                break;
            case "tka":
                theBookType = BookType.TKA;
                break;
            case "dictionary":
                theBookType = BookType.DICTIONARY;
                break;
        }
        return theBookType;
    }
}

/// <summary>
/// 场景，GetSceneName 给出场景文件名
/// </summary>
public enum Scenes
{
    Login,
    Start,
    PKSet,
    SelectGame,
    GameScene,
    E_BooksStart,
    E_BookMain,
    Loading
}

/// <summary>
/// 课本类型，GetBookTypeByString 由 "tk"/"tka"/"dictionary" 得出
/// </summary>
public enum BookType
{
    TK,
    TKA,
    DICTIONARY
}
