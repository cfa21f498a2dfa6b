using UnityEngine;
using UnityEngine.Events;

public class TrackMusicPlayer : MonoBehaviour
{
    public AudioSource BackgroundAudioSource;
    public UnityEvent OnMusicDataLoaded = new UnityEvent();

    void Start()
    {
        // Raised on a later frame, after the scene has joined its listeners.
        StartCoroutine(FuncGO.JumpFrame(() => OnMusicDataLoaded.Invoke(), 1));
    }

    /// <summary>Starts the music after delay; a negative delay starts that far into the clip.</summary>
    public void Play(float delay)
    {
        if (delay > 0)
        {
            StartCoroutine(FuncGO.delayCoroutine(() => BackgroundAudioSource.Play(), delay));
            return;
        }
        BackgroundAudioSource.time = -delay;
        BackgroundAudioSource.Play();
    }

    public void Pause()
    {
        BackgroundAudioSource.Pause();
    }

    public void Resume()
    {
        BackgroundAudioSource.UnPause();
    }

    /// <summary>Fades the music out over fade seconds, then stops it.</summary>
    public void Stop(float fade)
    {
        TweenAction.addTweenAction(gameObject, value => BackgroundAudioSource.volume = value, new Vector2(BackgroundAudioSource.volume, 0), fade).onFinish += () => BackgroundAudioSource.Stop();
    }
}
