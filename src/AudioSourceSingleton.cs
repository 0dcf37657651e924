/*
 * Plays audio clips on one AudioSource that Awake adds to this object, with looping and
 * play-on-awake turned off. PlaySound(clip) plays a single clip and starts the StopPlay timer,
 * which runs the stored stop callback once the clip's length has passed. PlaySounds plays a list
 * of clips one after another in a coroutine kept in _corPlaySounds. Before either path starts, it
 * halts the other's coroutine and runs any pending stop callback. IsPlaying and every play or stop
 * call depend on Awake having created the source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioSourceSingleton : UnitySingleton<AudioSourceSingleton>
{
    private AudioSource audioSource;
    public bool IsPlaying { get {
        return audioSource.isPlaying;
    } }

    public override void Awake()
    {
        base.Awake();
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.playOnAwake = false;
            audioSource.loop = false;
        }
    }

    private void Start()
    {
        
    }

    private void Update()
    {
       
    }

    public void PlaySound(string sound)
    {
    }

    public void Stop()
    {
        audioSource.Stop();
        Debug.Log("停止播放");
        StopPlayAction?.Invoke();
        StopAllCoroutines();
    }
    
    private Action StopPlayAction;

    public void PlaySound(AudioClip clip,Action playAction=null,Action stopAction=null)
    {
        if (_corPlaySounds!=null)
        {
            StopCoroutine(_corPlaySounds);
        }
        _corPlaySounds = null;

        StopPlayAction?.Invoke();
        
        audioSource.clip = clip;
        audioSource.Play();

        // This comes after Play and before the new timer starts, so the old StopPlay timer is
        // cancelled and cannot fire a second time.
        StopAllCoroutines();
        playAction?.Invoke();
        StopPlayAction = stopAction;
        // StopPlay reads StopPlayAction only after its wait, so the callback assigned just above
        // is the one that runs.
        StartCoroutine(StopPlay());
    }

    IEnumerator StopPlay()
    {
        // With a null clip there is no wait, and the callback runs during StartCoroutine itself. A
        // 2.5 s clip fires the callback after 2.5 s of scaled time.
        if (audioSource.clip!=null)
        {
            yield return new WaitForSeconds(audioSource.clip.length);      
        }

        StopPlayAction?.Invoke();
    }

    IEnumerator _corPlaySounds;
    /// <summary>
    /// Runs the previous single clip's stop callback and clears it, so its StopPlay timer does not
    /// run it again; takes no callback of its own.
    /// </summary>
    public void PlaySounds(List<AudioClip> clips)
    {
        if (_corPlaySounds != null)
        {
            StopCoroutine(_corPlaySounds);
        }
        StopPlayAction?.Invoke();
        StopPlayAction = null;
        _corPlaySounds = CorPlaySounds(clips);
        StartCoroutine(_corPlaySounds);
    }
    
    IEnumerator CorPlaySounds(List<AudioClip> clips)
    {
        // Null entries are logged and skipped. Each clip waits its own length, so clips of 1 s and
        // 3 s end about 4 s after the start.
        foreach (var clip in clips)
        {
            if (clip == null)
            {
                Debug.Log("声音为空");
                continue;
            }

            audioSource.clip = clip;
            audioSource.Play();
            yield return new WaitForSeconds(clip.length);
        }
    }
}
