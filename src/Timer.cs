/*
 * Runs a count-up stopwatch with hh:mm:ss texts and Play, Pause and Reset buttons. Play starts a
 * coroutine that adds one second per tick and plays a tick sound unless muted. Pause stops the
 * coroutine and keeps the time. Reset and OnDisable both go through StopPlay, and Reset also sets
 * the time back to zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour
{
    private int timer;
    private bool isPlay;
    private Text hourText, minuteText, secondText;
    private Button pauseBtn, playBtn, resetBtn;

    public AudioClip tickClip;

    private void Awake()
    {
        // The labels are not refreshed here, so they keep their scene text until the first Reset
        // or tick.
        isPlay = false;
        InitUI();
        SetBtnEvents();
    }

    private void InitUI()
    {
        Transform left = transform.Find("Left/Up");
        Transform right = transform.Find("Right");
        hourText = left.Find("Hour").GetComponent<Text>();
        minuteText = left.Find("Minute").GetComponent<Text>();
        secondText = left.Find("Second").GetComponent<Text>();

        pauseBtn = right.Find("Pause").GetComponent<Button>();
        playBtn = right.Find("Play").GetComponent<Button>();
        resetBtn = right.Find("Reset").GetComponent<Button>();
    }

    private void SetBtnEvents()
    {
        pauseBtn.onClick.AddListener(PauseTimer);
        playBtn.onClick.AddListener(PlayTimer);
        resetBtn.onClick.AddListener(ResetTimer);
    }

    private void PlayTimer()
    {
        // Play is hidden while running, so only one counting coroutine is started at a time from
        // the buttons.
        isPlay = true;
        pauseBtn.gameObject.SetActive(true);
        playBtn.gameObject.SetActive(false);
        StartCoroutine(StartTimer());
    }

    private void PauseTimer()
    {
        isPlay = false;
        pauseBtn.gameObject.SetActive(false);
        playBtn.gameObject.SetActive(true);
        StopAllCoroutines();
    }

    private void ResetTimer()
    {
        // Zeroing first means the refresh after StopPlay shows 00:00:00.
        timer = 0;

        StopPlay();

        RefreshTime();
    }

    private IEnumerator StartTimer()
    {
        while (isPlay)
        {
            // The 0.9 s and 0.1 s waits add up to one second per step; the sound plays 0.1 s
            // before the count increases.
            yield return new WaitForSeconds(0.9f);
            if (!Singleton<GlobalManager>.Instance.IsMute)
            {
                UnitySingleton<AudioSourceSingleton>.Instance.PlaySound(tickClip, null, null);
            }

            yield return new WaitForSeconds(0.1f);
            timer++;
            RefreshTime();
        }
    }

    private void RefreshTime()
    {
        // The same split as the countdown: 61 seconds shows as 00:01:01.
        int hour = timer / 3600;
        int minute = (timer - (hour * 3600)) / 60;
        int second = timer - (hour * 3600) - (minute * 60);

        hourText.text = hour.ToString("00");
        minuteText.text = minute.ToString("00");
        secondText.text = second.ToString("00");
    }

    private void OnDisable()
    {
        StopPlay();
    }

    /// <summary>
    /// Shared by Reset and OnDisable so that both leave Play visible, the flag cleared and no
    /// coroutine running.
    /// </summary>
    private void StopPlay()
    {
        pauseBtn.gameObject.SetActive(false);
        playBtn.gameObject.SetActive(true);
        isPlay = false;
        StopAllCoroutines();
    }
}
