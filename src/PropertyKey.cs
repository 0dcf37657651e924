/// <summary>
/// PhotonPlayer属性Key
/// </summary>
public class PropertyKey : Singleton<PropertyKey>
{
    //登录的账户类型
    public string Account_Type = "account_type";
    //头像
    public string Avatar = "avatar";
    //玩家名字
    public string Username = "username";
    //房间数据-队伍数据
    public string ROOM_Teams = "teams";
    /// <summary>
    /// 房间状态
    /// </summary>
    public string Room_State = "state";
    //房间数据-学生列表
    public string ROOM_Students = "students";
    //房间数据-游戏数据
    public string Room_GameName = "game";
}
