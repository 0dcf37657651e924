using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Video;

/// <summary>
/// Song view: plays the first song of the current units in its VideoPlayer; a click plays or pauses it.
/// </summary>
public class SongViewCtrl : MonoBehaviour, IPointerClickHandler
{
    private List<string> songs = new List<string>();

    /// <summary>
    /// 收集单元歌曲，hasSong 为假时不显示歌曲
    /// </summary>
    public void Init(List<string> units, out bool hasSong)
    {
        songs.Clear();
        foreach (var unit in units)
        {
            foreach (var song in Singleton<E_BookDataManager>.Instance.GetUnitData(unit).songs)
            {
                if (!songs.Contains(song))
                {
                    songs.Add(song);
                }
            }
        }
        hasSong = songs.Count > 0;
    }

    /// <summary>
    /// 加载第一首歌曲，play 为真时立即播放
    /// </summary>
    public void LoadVideo(bool play)
    {
        VideoPlayer player = GetComponent<VideoPlayer>();
        player.source = VideoSource.Url;
        player.url = Singleton<URLManager>.Instance.ebookSongsURL + songs[0];
        if (play)
        {
            player.Play();
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        VideoPlayer player = GetComponent<VideoPlayer>();
        if (player.isPlaying)
        {
            player.Pause();
        }
        else
        {
            player.Play();
        }
    }
}
