/*
 * Serializable data with public fields for an account: user details, a list of course cards,
 * classmates and classes, plus an error id and message. Lookup helpers search these lists by id or
 * account and return null when nothing matches.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.Events;

[System.Serializable]
public class LoginData
{
    public DataObj data;
    public ErrorInfoStruct errorinfo;

    [System.Serializable]
    public class DataObj
    {
        public string account;         //账号
        public string cellphone;
        public string username;        //昵称
        public string type;            //学生；老师
        public string grade;           //年级
        public string avatar;          //头像
        public string school;          //地区
        public string serialnumber;    //登录验证码

        public List<CardObj> card;  //电子书课程卡

        public string authsoft;    //云教室课程权限

        public List<ClassmateObj> classmate; //当前班级

        [System.Serializable]
        public class CardObj
        {
            public string id;         //电子书课程Id
            public string endtime;
            public int timeleft;     //剩余时间 单位秒
            public int countremain;  //剩余扣课次数
        }

        /// <summary>
        /// Returns the first card with the given id whose endtime, read by GetDateTime, is now or
        /// later; otherwise it returns null. A null card list throws in the foreach.
        /// </summary>
        public CardObj Card(string pCourseId)
        {
            CardObj cardObj = null;
            foreach (CardObj temp in card)
            {
                if (temp.id == pCourseId && Singleton<ToolFunManager>.Instance.GetDateTime(temp.endtime) >= DateTime.Now)
                {
                    cardObj = temp;
                    break;
                }
            }
            return cardObj;
        }

        public ClassmateObj Classmate(string uId)
        {
            // SingleOrDefault returns null when no classmate matches and throws
            // InvalidOperationException when two share the account.
            return classmate.Where(obj => obj.account == uId).SingleOrDefault();
        }

        public List<ClassObj> classes;     //班级及老师信息
    }

    [System.Serializable]
    public class ClassmateObj
    {
        public string account;
        public string username;
        public string avatar;
    }

    [System.Serializable]
    public class ClassObj
    {
        public string classname;
        public List<ClassmateObj> student;

        public ClassmateObj FindStudent(string account)
        {
            // List.Find returns the first student with that account, or null.
            return student.Find(stu => { return stu.account == account; });
        }
    }

    [System.Serializable]
    public  struct ErrorInfoStruct
    {
        public int errorid;
        public string error;
    }
}
