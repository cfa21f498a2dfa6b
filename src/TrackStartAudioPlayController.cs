using UnityEngine;

public class TrackStartAudioPlayController : MonoBehaviour
{
    public TrackPlayController main;
    private float calibrate = 0.1f; //노트가 소리내는 시간 미세조정용

    private float lastPlayTime = float.NaN;  //첫번째 타일의 경우 NaN값, 이후 타일마다 플레이된 시간을 추적한다.

    public void Init()
    {
        calibrate = CalibratePref.Calibrate;
    }

    public void Play()
    {
        if (this == null) return;  //풀에 배급되기 전

        /* 첫번째 타일의 경우 이전 타일의 정보가 없으므로, 약간의 딜레이 이후 실행되고,
         * 이후 타일의 경우 이전 타일과의 주기를 측정하여 일정한 간격으로 트랙이 플레이 됨을 보장해준다. */
        System.Action PrepairePlayAction = new System.Action( () => { } );
        // The lambda captures the variable, not its first value, so reassigning it makes each run
        // schedule the next one: an endless loop, one play per tile cycle.
        PrepairePlayAction = new System.Action(() =>
        {
            this.PrepairePlay(() => { PrepairePlayAction(); });
        });
        PrepairePlayAction();
    }

    /// <summary>타이밍을 맞춰 Prepaire(화음 준비)를 시작합니다.</summary>
    /// <param name="onFinish">이 생성체가 소멸된 이후에 호출할 콜백</param>
    private void PrepairePlay(System.Action onFinish)
    {
        if (main.Track.StartAudio.Clip != null)
        {
            float delay = 0;
            float nextPlayTime = main.Track.Tiles[main.Track.Seek].HalfCycleDuration;

            if (float.IsNaN(lastPlayTime))
            {
                //첫번째 타일의 경우
                lastPlayTime = Time.time;
                delay = nextPlayTime;
            }
            else
            {
                //두번째 타일 이상
                float lastDuration = Time.time - lastPlayTime;  //마지막 타일과의 주기를 추적한다.
                // Corrects drift by the previous gap's error; with a cycle of 0.5 and a measured
                // gap of 0.55, delay becomes 0.45.
                delay = nextPlayTime + (nextPlayTime - lastDuration);
                lastPlayTime += nextPlayTime;
            }

            main.Track.StartAudio.PlayNote(this, main.TrackMusicPlayer.BackgroundAudioSource, delay - calibrate);
            // The next cycle waits the full delay, while the note sounds calibrate seconds
            // earlier.
            StartCoroutine(FuncGO.delayCoroutine(() => { onFinish(); }, delay));
        }
    }

    public void Stop()
    {
        // Destroying the component stops its coroutines, which ends the loop.
        Destroy(this);
    }
}
