/*
 * Network messaging hub over the PhotonView on the same object, reached through the static Get.
 * Public methods send RPCs by method name to all clients, to one Player, or to a player found from
 * an actor-number string. The [PunRPC] handlers turn incoming string ids back into players and
 * pass them to OLGame or RecordManager. SetPlayer must run after joining a room, because id
 * lookups and master sends use the players it caches.
 */
using UnityEngine;

using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;

using System;

using WELVEVIO;


public class RPCTool : MonoBehaviour {

    public static RPCTool Get;

    private PhotonView _Pv;
    private Player _local, _master;


    private void Awake() {
        Get = this;
        _Pv = GetComponent<PhotonView>();
    }

    /// <summary>
    /// The cached players change only when this is called again.
    /// </summary>
    public void SetPlayer() {
        _local = PhotonNetwork.LocalPlayer;
        _master = PhotonNetwork.MasterClient;
    }

    public bool IsMaster(Player player) {
        // Compares with the cached master, so it is false for every non-null player before
        // SetPlayer runs.
        return player == _master;
    }

    private void SendToAll(string action, params object[] par) {
        // RpcTarget.All also runs the handler on the sending client.
        _Pv.RPC(action, RpcTarget.All, par);
    }
    /// <summary>
    /// Sends the delegate's method name, so the target must be a [PunRPC] method with that name,
    /// such as RecordBoutOver.
    /// </summary>
    private void SendToAll(Action action, params object[] par) {
        SendToAll(action.Method.Name, par);
    }

    private void SendToOne(string action, Player player, params object[] par) {
        _Pv.RPC(action, player, par);
    }

    private void SendToMaster(string action, params object[] par) {
        SendToOne(action, _master, par);
    }
    private void SendToMaster(Action action, params object[] par) {
        SendToMaster(action.Method.Name, par);
    }

    private void SendToPlayer(string action, string id, params object[] par) {
        // The id is an actor number in text; int.Parse throws on non-numeric text.
        SendToOne(action, _master.Get(int.Parse(id)), par);
    }
    private void SendToPlayer(Action action, string id, params object[] par) {
        SendToPlayer(action.Method.Name, id, par);
    }

    private void SendToPlayer(string action, Player player, params object[] par) {
        SendToOne(action, player, par);
    }


    ///统一房间信息
    [PunRPC]
    private void RequestRoomData(string id) {
        // Replies only to the requesting actor with the current room data.
        SendToPlayer("GetRoomData", id, GameRunData.GetRoomData);
    }

    public void GetOneGameData(Player player) {
        SendToPlayer("GetRoomData", player, GameRunData.GetRoomData);
    }

    public void GetOneGameData(string id) {
        SendToPlayer("GetRoomData", id, GameRunData.GetRoomData);
    }

    public void GetGameData() {
        Debug.Log("[给所有学生发送房间信息:]" + GameRunData.GetRoomData);
        SendToAll("GetRoomData", GameRunData.GetRoomData);
    }

    [PunRPC]
    private void GetRoomData(string data) {

    }


    ///应用基础功能
    [PunRPC]
    private void EnterRoom(string id) {
        // Null-conditional, so an entry message that arrives while no OLGame exists is dropped.
        OLGame.Instance?.SetPlayerState(_local.Get(int.Parse(id)));
    }


    ///Model 单词记录

    [PunRPC]
    private void GetRecordWord(string word) {
    }

    public void SetRecordWordToOne(string word, Player player) {
        SendToOne("GetRecordWord", player, word);
    }
    public void SetRecordWord(string word) {
        SendToAll("GetRecordWord", word);
    }
    [PunRPC]
    private void SetRecordScore(string id, string score) {
        // Both values arrive as strings; for id "2" and score "80", actor 2 gets a score of 80.
        RecordManager.Get.SetScore(_local.Get(int.Parse(id)), int.Parse(score));
    }

    public void OnRecordBoutOver() {

        Debug.Log("回合结束！");

        SendToAll(RecordBoutOver);
    }

    [PunRPC]
    private void RecordBoutOver() {

    }

    [PunRPC]
    private void OverReady(string id) {
        RecordManager.Get.SetBoutReady(_local.Get(int.Parse(id)));
    }

    public void SendRecordOverReady() {
    }

    ///Model 选择

    [PunRPC]
    private void GetSelectData(string data) {

    }
    public void SetSelectDataToOne(string data, Player player) {
        SendToOne("GetSelectData", player, data);
    }

    [PunRPC]
    private void RequestSelectData(string id) {
        // Forwards under its own name so OLGame subclasses can tell requests apart in GetData.
        OLGame.Instance.GetData("RequestSelectData", id);
    }

    [PunRPC]
    private void SetSelectResult(string id, int num) {
        OLGame.Instance.GetData("SetSelectResult", id, num);
    }

    public void OnSelectBoutOver() {
        SendToAll(SelectBoutOver);
    }

    [PunRPC]
    private void SelectBoutOver() {
    }

    public void SendStudentResult(Player player, int score,int rank) {
        if (player != null) {
            // The actor number, score and rank all travel as strings, matching OverGame's string
            // parameters.
            SendToPlayer("OverGame", player.ActorNumber.ToString(), score.ToString(),rank.ToString());
        }
    }

    [PunRPC]
    private void OverGame(string score,string rank) { }
}
