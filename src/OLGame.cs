/*
 * Base game-scene controller reached through the static Instance, which is set in Awake and
 * cleared in OnDestroy. It keeps the players who entered the scene in a dictionary keyed by
 * UserId. It also records the ids of known players who leave. Its virtual methods move the room
 * through ready, running and finished states in GameRunData, and subclasses override them. GetData
 * receives requests that RPCTool forwards by name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;

public class OLGame : MonoBehaviour {

    public static OLGame Instance;

    private Dictionary<string, Player> AllPlayer;
    //临时记录离线玩家id
    private List<string> OffLinePlayer;


    public GameObject BeginBtn;


    /// <summary>
    /// Adding an existing UserId replaces the stored Player, so each id has one entry.
    /// </summary>
    protected void SetPlayer(Player player) {
        if (AllPlayer.ContainsKey(player.UserId)) { AllPlayer[player.UserId] = player; } else { AllPlayer.Add(player.UserId, player); }
    }

    protected Player GetPlayer(string id) {
        if (AllPlayer.ContainsKey(id)) {
            return AllPlayer[id];
        } else {
            return null;
        }
    }

    protected bool OffHasPlayer(Player player) {
        return OffLinePlayer.Contains(player.UserId);
    }

    protected void RemoveOff(Player player) {
        if (OffLinePlayer.Contains(player.UserId)) {
            OffLinePlayer.Remove(player.UserId);
        }
    }





    protected virtual void Awake() {
        Instance = this;

        AllPlayer = new Dictionary<string, Player>();

        OffLinePlayer = new List<string>();

        if (BeginBtn != null) {
            BeginBtn.GetComponent<Button>().onClick.AddListener(StartGame);
        }
    }


    public virtual void SetPlayerState(Player player) {
        Debug.Log("玩家进入游戏场景");
        SetPlayer(player);
    }


    public virtual void GetData(string name, params object[] param) {
    }

    public virtual void PlayerLeftRoom(Player player) {
        Debug.Log("玩家离开房间");
        // Only players already recorded by SetPlayer are marked offline; a repeated leave adds the
        // id again, and RemoveOff takes out one copy per call.
        if (AllPlayer.ContainsKey(player.UserId)) {
            OffLinePlayer.Add(player.UserId);
        }
    }

    /// <summary>
    /// Both collections are cleared before the room is marked ready, so each round starts with no
    /// known or offline players.
    /// </summary>
    public virtual void ReadyGame() {
        AllPlayer.Clear();
        OffLinePlayer.Clear();
        WELVEVIO.GameRunData.SetRoomReady();
    }

    public virtual void StartGame() {
        WELVEVIO.GameRunData.SetRoomRun();
        BeginBtn.SetActive(false);
    }

    public virtual void GameOver() {
        WELVEVIO.GameRunData.SetRoomFinish();
    }

    public virtual void QuitGame() {
        WELVEVIO.GameRunData.SetRoomSelect(null);
        UnityEngine.SceneManagement.SceneManager.LoadScene(Singleton<EnumManager>.Instance.GetSceneName(Scenes.SelectGame));
    }

    private void OnDestroy() {
        Instance = null;
    }
}
