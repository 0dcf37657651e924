/*
 * Teacher-side class and student list. Init fills the class dropdown from the login data, selects
 * the saved ClassIndex and wires the select-all button. It then moves Photon toward the room for
 * that class: outside a room it joins the lobby, or creates the room through EnterClass if it is
 * already in the lobby; in another class's room it leaves, and in the matching room it builds one
 * student tile for each classmate. Picking another class recolors the old and new list items,
 * stores the new ClassIndex and leaves the room. The select-all, presence and HasSelectStudent
 * methods work on the PKSet_Student components of those tiles.
 */
using new_Engine;
using Photon.Pun;
using Photon.Realtime;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class StudentsCtrl : MonoBehaviour
{
    Dropdown classDropdown;
    List<GameObject> studentObjs;

    LoginData.ClassObj classObj;

    Transform studentPrefab;

    Button allButton;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 班级下拉选项
    /// </summary>
    public void Init()
    {
        SetClassDropdown();

        allButton = transform.Find("BG/AllButton").GetComponent<Button>();
        allButton.onClick.AddListener(OnAllBtnClicked);

    }

    /// <summary>
    /// 设置班级选项
    /// </summary>
    void SetClassDropdown()
    {
        if (classDropdown==null)
        {
            classDropdown=transform.parent.Find("ClassDropdown").GetComponent<Dropdown>();
        }
        classDropdown.ClearOptions();

        // Removing every listener first keeps a repeated Init from registering OnChangeClass
        // twice.
        classDropdown.onValueChanged.RemoveAllListeners();
        classDropdown.onValueChanged.AddListener(OnChangeClass);

        // Each level of the login data is checked, so missing or empty class data shows a failure
        // tip instead of building the list.
        if (Singleton<DataManager>.Instance.LoginData != null && Singleton<DataManager>.Instance.LoginData.data != null && Singleton<DataManager>.Instance.LoginData.data.classes != null && Singleton<DataManager>.Instance.LoginData.data.classes.Count > 0)
        {
            List<Dropdown.OptionData> classNames = new List<Dropdown.OptionData>();
            foreach (var item in Singleton<DataManager>.Instance.LoginData.data.classes)
            {
                classNames.Add(new Dropdown.OptionData(item.classname));
            }
            classDropdown.AddOptions(classNames);

            // The saved ClassIndex, which the dropdown is set to below.
            classObj = Singleton<DataManager>.Instance.LoginData.data.classes[Singleton<DataManager>.Instance.ClassIndex];
            Debug.Log(classObj==null?"班级为空":"班级不为空");

            if (!PhotonEngine.Instance.InRoom())//不在教室里
            {
                if (!PhotonEngine.Instance.InLobby())//不在大厅里
                {
                    PhotonEngine.Instance.JoinLobby();
                }
                else
                {
                    EnterClass();
                }
            }
            else
            {
                // The expected room name is account, username and class name joined by
                // underscores, built the same way as in EnterClass, and is compared as an exact
                // string.
                if (PhotonEngine.Instance.GetCurrentRoom()!=Singleton<DataManager>.Instance.LoginData.data.account+"_"+Singleton<DataManager>.Instance.LoginData.data.username+"_"+classObj.classname)//不是当前班级
                {
                    LeaveClass();
                }
                else//当前班级
                {
                    RefreshStudents();
                }
            }
            // Applied after the room logic; it equals ClassIndex, so OnChangeClass changes nothing.
            classDropdown.value = Singleton<DataManager>.Instance.ClassIndex;
        }
        else
        {
            UnityUISingleton<TipSingleton>.Instance.Show("提示", "加载学生失败", "好的", null);
        }



    }


    void OnChangeClass(int value)
    {
        Debug.Log(classDropdown.value);
        if (value != Singleton<DataManager>.Instance.ClassIndex)
        {
            var list=classDropdown.transform.Find("Dropdown List").GetComponent<ScrollRect>().content;
            // Child 0 of the list content is skipped, so option i is child i+1; the old item's
            // text is set to white and the new one gets the HexToColor color.
            var currentItemText=list.GetChild(Singleton<DataManager>.Instance.ClassIndex+1).GetComponentInChildren<Text>();
            currentItemText.color = Color.white;
            classDropdown.options[Singleton<DataManager>.Instance.ClassIndex].text = Singleton<DataManager>.Instance.LoginData.data.classes[Singleton<DataManager>.Instance.ClassIndex].classname;
            Singleton<DataManager>.Instance.ClassIndex = value;
            classObj = Singleton<DataManager>.Instance.LoginData.data.classes[value];
            var newItemText=list.GetChild(Singleton<DataManager>.Instance.ClassIndex + 1).GetComponentInChildren<Text>();
            newItemText.color = Singleton<ToolFunManager>.Instance.HexToColor("00C70D");
            // Only the team data and the room are cleared here; nothing in this method enters the
            // new class.
            LeaveClass();
        }
    }

    public void EnterClass()
    {

        // Account "a", username "u" and class "c" give room "a_u_c". The name is also kept in
        // GameRunData.ClassName, which SelectGame uses when it creates its room.
        string roomName = Singleton<DataManager>.Instance.LoginData.data.account + "_" + Singleton<DataManager>.Instance.LoginData.data.username + "_" + classObj.classname;
        WELVEVIO.GameRunData.ClassName = roomName;

        int count = classObj.student.Count;
        string[] students;

        //入场后清理学生对象
        if (studentObjs != null && studentObjs.Count > 0)
        {
            // Tiles left from a previous class are destroyed and the list emptied; RefreshStudents
            // makes the new ones.
            for (int i = 0; i < studentObjs.Count; i++)
            {
                Destroy(studentObjs[i]);
            }
            studentObjs.Clear();
        }

        students = classObj.student.Select(stu => stu.account).ToArray();

        //创建班级
        if (PhotonEngine.Instance.IsConnected())
        {
            // Room capacity is the class size, and the students' accounts are passed along with
            // it.
            PhotonEngine.Instance.TeacherCreateClassRoom(roomName, count, students);
        }
        else
        {
            Debug.Log("connected: " + false);
        }

    }

    /// <summary>
    /// 离开班级时，要清理所有数据
    /// </summary>
    void LeaveClass()
    {
        // Team data is cleared even when there is no room to leave.
        Singleton<GameDataManager>.Instance.ClearTeam();

        if (PhotonEngine.Instance.InRoom())
        {
            PhotonEngine.Instance.LeaveRoom();
        }
    }

    /// <summary>
    /// 更新学生
    /// </summary>
    public void RefreshStudents()
    {
        // Tiles are appended here without clearing; only EnterClass removes old ones.
        foreach (var item in classObj.student)
        {
            CreateStudent(item, item.avatar);
        }
    }

    void CreateStudent(LoginData.ClassmateObj classmateObj,string avatar)
    {
        // The prefab is loaded once and reused; it is loaded before the null check, so it loads
        // even if this call makes no tile.
        if (studentPrefab == null)
        {
            studentPrefab = Resources.Load<Transform>(Singleton<URLManager>.Instance.myPrefabPath + "HeadPrefab");
        }
        
        if (classmateObj==null)
        {
            Debug.Log("学生为空");
            return;
        }

        var stuobj = Instantiate(studentPrefab, transform.Find("BG/Scroll View/Viewport/Content"));
        stuobj.gameObject.AddComponent<PKSet_Student>().Init(classmateObj);
        if (studentObjs == null)
        {
            studentObjs = new List<GameObject>();
        }
        studentObjs.Add(stuobj.gameObject);
    }

    public void EnterStudent(Player player)
    {
        // Tiles are matched by comparing their account with the Photon UserId; LeftStudent does
        // the same match and passes false instead of true.
        studentObjs.Find(stu => stu.GetComponent<PKSet_Student>().GetAccount() == player.UserId).GetComponent<PKSet_Student>().StudentState(true);
    }

    public void LeftStudent(Player player)
    {
        studentObjs.Find(stu => stu.GetComponent<PKSet_Student>().GetAccount() == player.UserId).GetComponent<PKSet_Student>().StudentState(false);
    }

    void OnAllBtnClicked()
    {
        if (studentObjs==null)
        {
            return;
        }

        foreach (var item in studentObjs)
        {
            // Only tiles not yet selected get OnButtonClicked, so tiles that are already selected
            // are left untouched.
            if (!item.GetComponent<PKSet_Student>().IsSelected())
            {
                item.GetComponent<PKSet_Student>().OnButtonClicked();
            }
        }
    }

    /// <summary>
    /// 判断是否有选择的学生
    /// </summary>
    public bool HasSelectStudent()
    {
        // The loop stops at the first selected tile, and the result is false when there are no
        // tiles.
        bool hasSelect = false;
        if (studentObjs != null)
        {
            foreach (var item in studentObjs)
            {
                if (item.GetComponent<PKSet_Student>().IsSelected())
                {
                    hasSelect = true;
                    break;
                }
            }
        }
        return hasSelect;
    }

}
