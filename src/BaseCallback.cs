/*
 * Base MonoBehaviour whose Awake hands this instance to PhotonEngine.Instance as its Callback,
 * wires the unified panel's back button and initializes GlobalSet, in that order. Every other
 * member is an empty virtual hook whose signature uses Photon.Realtime or ExitGames types. The
 * hooks cover connection, room, player, lobby, property and teacher or student message events. A
 * subclass overrides only the hooks it needs, and any hook it leaves alone does nothing.
 */
using System.Collections;
using new_Engine;
using Photon.Realtime;
using UnityEngine;

public class BaseCallback : MonoBehaviour
{
    /// <summary>
    /// A subclass that overrides Awake should call base.Awake; otherwise it is not set as the
    /// engine's callback and the panel and GlobalSet are not initialized.
    /// </summary>
    protected virtual void Awake()
    {
        PhotonEngine.Instance.Callback = this;

        InitUnifiedPanel();

        UnityUISingleton<GlobalSet>.Instance.Init();
    }

    public virtual void InitUnifiedPanel()
    {
        // The method group binds to the most derived override, so a subclass's SetBackButtonEvent
        // is what the back button runs.
        UnityUISingleton<UnifiedPanelSingleton>.Instance.SetBackButtonEvent(SetBackButtonEvent);
    }

    /// <summary>
    /// 返回按钮事件
    /// </summary>
    public virtual void SetBackButtonEvent()
    {
    }

    public virtual void OnConnected()
    {
    }

    public virtual void OnConnectedToMaster()
    {
    }

    public virtual void OnDisconnected(DisconnectCause cause)
    {
    }

    public virtual void OnCreatedRoom()
    {
    }

    public virtual void OnCreateRoomFailed(short returnCode, string message)
    {
    }

    public virtual void OnJoinedRoom()
    {
    }

    public virtual void OnJoinRoomFailed(short returnCode, string message)
    {
    }

    public virtual void OnLeftRoom()
    {
    }

    public virtual void OnPlayerEnteredRoom(Player newPlayer)
    {
    }

    public virtual void OnPlayerLeftRoom(Player otherPlayer)
    {
    }

    public virtual void OnJoinLobby()
    {
    }

    /// <summary>
    /// 老师给学生发消息
    /// </summary>
    /// <param name="messageType"></param>
    /// <param name="message1"></param>
    /// <param name="message2"></param>
    public virtual void MessageOfTeacher(string messageType, string message1, string message2)
    {
    }

    /// <summary>
    /// 学生给老师发消息
    /// </summary>
    /// <param name="messageType"></param>
    /// <param name="message1"></param>
    /// <param name="message2"></param>
    public virtual void MessageOfStudent(string messageType, string message1, string message2)
    {
    }

    public virtual void OnRoomPropertiesUpdate(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
    }
}
