/*
 * One selectable student head on the team match screen. Init marks it selected if the student is
 * already in a team, and shows the offline badge when Photon does not list the student. Clicks
 * flip the selection, capped at 12 students, recolour the head and, in rank mode, keep a
 * one-member team for each selected student.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 教师端选择组队PK界面学生类
/// </summary>
public class PKSet_Student : BaseStudent
{
    private GameObject selectObj;
    private GameObject offlineObj;
    private bool isSelect;
    public override void Init(LoginData.ClassmateObj classmateObj)
    {
        base.Init(classmateObj);
        selectObj = transform.Find("HeadBg/SelectObj").gameObject;
        offlineObj = transform.Find("HeadBg/OfflineObj").gameObject;
        int teamid;
        isSelect = Singleton<GameDataManager>.Instance.IsGoup(classmateObj.account, out teamid);
        selectObj.gameObject.SetActive(isSelect);
        StudentState(new_Engine.PhotonEngine.Instance.IsExistStudent(classmateObj.account));
        GetComponent<Button>().onClick.AddListener(OnButtonClicked);
    }

    /// <summary>
    /// 按钮点击方法
    /// </summary>
    public void OnButtonClicked()
    {
        isSelect = !isSelect;
        // A new pick is refused once 12 students are in the game: the flip is undone before any UI
        // or team change, so a 13th pick leaves everything as it was.
        if(isSelect && Singleton<GameDataManager>.Instance.GetStudentCountInGame() >= 12)
        {
            isSelect = false;
            return;
        }
        selectObj.gameObject.SetActive(isSelect);
        Color color = Singleton<ToolFunManager>.Instance.HexToColor(isSelect ? "00FF11" : "FFFFFF");
        transform.Find("HeadBg").GetComponent<Image>().color = color;
        nameText.color = color;
        if (isSelect && Singleton<GameDataManager>.Instance.IsRank)
        {
            int id = Singleton<GameDataManager>.Instance.NewTeam(new List<string> { info.account });
            Debug.Log("teamid: " + id);
        }
        else if (!isSelect && Singleton<GameDataManager>.Instance.IsRank && Singleton<GameDataManager>.Instance.IsGoup(info.account, out int teamid))
        {
            Singleton<GameDataManager>.Instance.RemoveTeam(teamid);
        }
    }

    /// <summary>
    /// 是否选择
    /// </summary>
    /// <returns></returns>
    public bool IsSelected()
    {
        return isSelect;
    }

    /// <summary>
    /// 学生状态 上线true 不在线false
    /// </summary>
    /// <param name="isOnline"></param>
    public void StudentState(bool isOnline)
    {
        offlineObj.SetActive(!isOnline);
    }
}
