/*
 * Runs a countdown clock that keeps the remaining time as whole seconds in timer and shows it as
 * hh:mm:ss. Awake looks up the texts and buttons by child path, wires their clicks and shows the
 * starting 180 seconds. Tapping a digit text adds one unit and the Down buttons take one away, but
 * only while the clock is stopped. Play starts a coroutine that counts down once per second until
 * it reaches zero or is paused. Pause, Reset and disabling the object stop every coroutine and
 * show Play again in place of Pause.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Countdown : MonoBehaviour
{
    /// <summary>
    /// Remaining time in whole seconds; RefreshTime splits it into hours, minutes and seconds for
    /// the three texts.
    /// </summary>
    private int timer;
    /// <summary>
    /// True while the tick coroutine should keep looping; while it is set, TimeUp and TimeDown
    /// ignore clicks.
    /// </summary>
    private bool isPlay;
    private Text hourText, minuteText, secondText;
    private Button hourBtn, minuteBtn, secondBtn,
        hourDownBtn, minuteDownBtn, secondDownBtn,
        pauseBtn, playBtn, resetBtn;

    public AudioClip tickClip, overClip;

    private void Awake()
    {
        // 180 seconds shows as 00:03:00, the same value ResetTimer restores.
        timer = 180;
        // InitUI must run first, because SetButtonEvents and RefreshTime both use the fields it
        // fills.
        InitUI();
        SetButtonEvents();
        RefreshTime();
    }

    private void OnEnable()
    {
        // Each enable starts in the stopped state; OnDisable has already stopped any running
        // coroutine.
        isPlay = false;
    }

    private void InitUI()
    {
        Transform up = transform.Find("Left/Up");
        Transform down = transform.Find("Left/Down");
        Transform right = transform.Find("Right");

        // These Text objects also carry Button components, which SetButtonEvents uses to add an
        // hour, minute or second when a digit is tapped.
        hourText = up.Find("Hour").GetComponent<Text>();
        minuteText = up.Find("Minute").GetComponent<Text>();
        secondText = up.Find("Second").GetComponent<Text>();
        hourBtn = hourText.GetComponent<Button>();
        minuteBtn = minuteText.GetComponent<Button>();
        secondBtn = secondText.GetComponent<Button>();

        hourDownBtn = down.Find("HourDown").GetComponent<Button>();
        minuteDownBtn = down.Find("MinuteDown").GetComponent<Button>();
        secondDownBtn = down.Find("SecondDown").GetComponent<Button>();

        playBtn = right.Find("Play").GetComponent<Button>();
        resetBtn = right.Find("Reset").GetComponent<Button>();
        pauseBtn = right.Find("Pause").GetComponent<Button>();
    }

    private void SetButtonEvents()
    {
        hourBtn.onClick.AddListener(() =>
        {
            TimeUp(UnitTime.Hour);
        });
        minuteBtn.onClick.AddListener(() =>
        {
            TimeUp(UnitTime.Minute);
        });
        secondBtn.onClick.AddListener(() =>
        {
            TimeUp(UnitTime.Second);
        });

        hourDownBtn.onClick.AddListener(() =>
        {
            TimeDown(UnitTime.Hour);
        });
        minuteDownBtn.onClick.AddListener(() =>
        {
            TimeDown(UnitTime.Minute);
        });
        secondDownBtn.onClick.AddListener(() =>
        {
            TimeDown(UnitTime.Second);
        });

        playBtn.onClick.AddListener(Play);
        pauseBtn.onClick.AddListener(PauseTimer);
        resetBtn.onClick.AddListener(ResetTimer);
    }

    /// <summary>
    /// Only the coroutine stops; timer keeps its value, so the next Play carries on from the shown
    /// time.
    /// </summary>
    private void PauseTimer()
    {
        isPlay = false;
        playBtn.gameObject.SetActive(true);
        pauseBtn.gameObject.SetActive(false);
        StopAllCoroutines();
    }

    /// <summary>
    /// 加时间
    /// </summary>
    private void TimeUp(UnitTime unitTime)
    {
        // Changing the time is locked while the clock runs, so the coroutine is the only thing
        // that changes timer during play.
        if (isPlay)
        {
            return;
        }

        switch (unitTime)
        {
            case UnitTime.Hour:
                timer += 3600;
                break;
            case UnitTime.Minute:
                timer += 60;
                break;
            case UnitTime.Second:
                timer++;
                break;
        }
        RefreshTime();
    }

    /// <summary>
    /// 减时间
    /// </summary>
    private void TimeDown(UnitTime unitTime)
    {
        if (isPlay)
        {
            return;
        }

        switch (unitTime)
        {
            case UnitTime.Hour:
                // The hour and minute steps apply only when a whole unit remains: at 30 seconds,
                // minute-down leaves 30 instead of dropping to 0. The second step is clamped at 0.
                if (timer >= 3600)
                {
                    // The upper bound is the current value, so only the lower bound of 0 has an
                    // effect.
                    timer = Mathf.Clamp(timer - 3600, 0, timer);
                }
                break;
            case UnitTime.Minute:
                if (timer >= 60)
                {
                    timer = Mathf.Clamp(timer - 60, 0, timer);
                }
                break;
            case UnitTime.Second:
                timer = Mathf.Clamp(timer - 1, 0, timer);
                break;
        }
        RefreshTime();
    }

    private void Play()
    {
        isPlay = true;
        playBtn.gameObject.SetActive(false);
        pauseBtn.gameObject.SetActive(true);
        // Play is hidden while the clock runs, so a second coroutine can only start after Pause or
        // after the countdown ends.
        StartCoroutine(PlayTimer());
    }

    private IEnumerator PlayTimer()
    {
        while (isPlay)
        {
            // The 0.9 s and 0.1 s waits add up to one second per step; the tick sound plays 0.1 s
            // before the display changes, and the mute flag is read again on every tick.
            yield return new WaitForSeconds(0.9f);
            if (!Singleton<GlobalManager>.Instance.IsMute)
            {
                UnitySingleton<AudioSourceSingleton>.Instance.PlaySound(tickClip, null, null);
            }

            yield return new WaitForSeconds(0.1f);
            timer--;
            // On reaching zero isPlay is cleared and Play shown again, so the loop ends after this
            // refresh and the end sound plays once.
            if (timer <= 0)
            {
                isPlay = false;
                timer = 0;
                playBtn.gameObject.SetActive(true);
                pauseBtn.gameObject.SetActive(false);
                if (!Singleton<GlobalManager>.Instance.IsMute)
                {
                    UnitySingleton<AudioSourceSingleton>.Instance.PlaySound(overClip, null, null);
                }
            }
            RefreshTime();
        }
    }

    /// <summary>
    /// Returns to the 180-second default and the stopped button layout, whether or not the clock
    /// was running.
    /// </summary>
    private void ResetTimer()
    {
        timer = 180;
        isPlay = false;
        pauseBtn.gameObject.SetActive(false);
        playBtn.gameObject.SetActive(true);
        StopAllCoroutines();
        RefreshTime();
    }

    private void RefreshTime()
    {
        // Example: 3725 gives hour 1, minute (3725 − 3600) / 60 = 2 and second 125 − 120 = 5,
        // shown as 01:02:05. "00" sets a minimum of two digits, so 100 hours or more shows three.
        int hour = timer / 3600;
        int minute = (timer - (hour * 3600)) / 60;
        int second = timer - (hour * 3600) - (minute * 60);

        hourText.text = hour.ToString("00");
        minuteText.text = minute.ToString("00");
        secondText.text = second.ToString("00");
    }

    private void OnDisable()
    {
        // Stops the countdown and restores the Play button, so a disabled clock never keeps
        // ticking in the background.
        StopAllCoroutines();
        isPlay = false;
        playBtn.gameObject.SetActive(true);
        pauseBtn.gameObject.SetActive(false);
    }
}

/// <summary>
/// 时间单位，加减时间按钮用
/// </summary>
public enum UnitTime
{
    Hour,
    Minute,
    Second
}
