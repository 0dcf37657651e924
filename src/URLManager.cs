using UnityEngine;
using System.IO;

/// <summary>
/// URL管理者
/// </summary>
public class URLManager : Singleton<URLManager>
{
    /// <summary>
    /// 秘钥
    /// </summary>
    public string secretid = "YOUR_SECRET_ID";

    /// <summary>
    /// Login and logout use the same endpoint and are told apart by the action query value.
    /// </summary>
    public string accountLoginURL = "https://api.example/tk_api_ai.php?action=userLogin";

    public string loginOutURL = "https://api.example/tk_api_ai.php?action=userLogout";

    /// <summary>
    /// 检查是否需要根据版本进行资源热更新并获取最新APP版本路径
    /// </summary>
    public string versionURL = "https://service.example/ai/tks/api/v1/tk_courseware_sf_ver";

    /// <summary>
    /// 兑换激活码
    /// </summary>
    public string exchangeCardURL = "https://api.example/tk_api_ai.php?action=activateCard";

    /// <summary>
    /// 修改密码
    /// </summary>
    public string updatePasswordURL = "https://api.example/tk_api_ai.php?action=updateUserPassword";
    
    /// <summary>
    /// 电子教师资料资源地址
    /// </summary>
    public string ebookAssetURL = "https://assets.example/TKPC/e_books/";
    
    /// <summary>
    /// 电子教师资料资源图集
    /// </summary>
    public string ebookAssetPagesURL = "https://assets.example/TKPC/e_books/e_bookpages/";
    
    /// <summary>
    /// 电子教师资料资源版本文件名称
    /// </summary>
    public string ebookVersionFileName = "E_BookVersionData.json";
    
    /// <summary>
    /// persistentDataPath is a per-user writable folder. It is read when this instance is created.
    /// </summary>
    public string E_BookPath = Path.Combine(Application.persistentDataPath, "E_Books");
    /// <summary>
    /// A subfolder of E_BookPath.
    /// </summary>
    public string E_BookPagesPath = Path.Combine(Application.persistentDataPath, "E_Books/Pages");
    
    /// <summary>
    /// 电子教师资料资源歌曲
    /// </summary>
    public string ebookSongsURL = "https://assets.example/TKPC/e_books/e_booksongs/";
    
    /// <summary>
    /// 自定义游戏prefab AB包资源地址
    /// </summary>
    public string myPrefabPath = "OtherPrefabs/";
    
    /// <summary>
    /// 书本的prefab AB包资源地址
    /// </summary>
     public string bookPrefabPath = "Prefabs/";
}
