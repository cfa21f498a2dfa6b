/*
 * Runs the tutorial as a chain of lessons. Each lesson is cloned from a template and wired with
 * handlers for setup, misses, failure, completion and music loading. A miss streak or a failure
 * restarts the same lesson after LessonResetDelay. Completing a lesson moves on to the next after
 * NextLessonDelay, and finishing the last one shows the congratulation view. Before each jump tile
 * the game can freeze time and show the hold guide until the player presses again. BackButton then
 * returns to the screen named in LastScreen.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialSceneController : MonoBehaviour
{
    public float NextLessonDelay;
    public float LessonResetDelay;
    public TrackPlayController[] Lessons;
    public TutorialTrackDescriptionViewController[] TrackGuideDescription;
    public ManualCameraMoveController ManualCameraMove;
    public ScoreLiveSpectrumController ScoreLiveSpectrum;
    public SpectrumLiveController SpectrumLive;
    public BoundaryLiveSpectrumController BoundaryLiveSpectrum;
    /// <summary>
    /// Static hook that Awake runs once and then resets. Callbacks queued before the scene loads
    /// therefore fire only for the next instance to wake.
    /// </summary>
    public static Action OnAwaked = () => { };
    /// <summary>
    /// Set in Awake, so it points to the most recently awakened instance.
    /// </summary>
    public static TutorialSceneController i;
    public SpeedChangeBlinkController SpeedChangeBlink;
    public PerfectCountViewController PerfectCount;
    public StartCountController StartCount;
    public SubbeatUIViewController SubbeatCount;
    public OverloadController OverLoadView;
    public RectTransform PopupCanvas;
    public SpectrumValueProcess SpectrumProcess;
    public TutorialHoldGuideViewController HoldGuide;
    public StartCountController startCountController;
    public Transform SkipButton;
    public TutorialCongratulationViewController CongratulationView;
    public SelectAlbumCoverAllController CoverAll;
    /// <summary>
    /// The clone that is running now. PlayLesson replaces it at the end and destroys it on its next
    /// call.
    /// </summary>
    private TrackPlayController PlayingLesson;

    /// <summary>
    /// Names the screen to return to. The congratulation view sets it to "Select Song" before
    /// calling BackButton.
    /// </summary>
    public static string LastScreen;

    public CameraFollower cameraFollower;
    private void Awake()
    {
        i = this;
        for (int i = 0; i < Lessons.Length; i++)
        {
        }
        HoldGuide.Init();
        OnAwaked();
        OnAwaked = () => { };
    }
    private void Start()
    {
        TrackGuideDescription[0].Show();
        // The first lesson starts with Force left true, so its camera uses the slow tracking speed
        // from the start.
        PlayLesson(0);
    }

    public void PlayLesson(int lessonID, bool Force = true)
    {
        // Reported on every start, restarts of the same lesson included.
        Bridge.instance.TutorialPlayed(lessonID);

        if (PlayingLesson != null)
        {
            // With Force, the old clone is destroyed at once; this is the path for first start and
            // restarts. Moving on to the next lesson passes false and keeps the old clone for 2
            // more seconds.
            if (Force)
                Destroy(PlayingLesson.gameObject);
            else
                Destroy(PlayingLesson.gameObject, 2);
        }
        OverLoadView.gameObject.SetActive(false);
        CurrentLessonID = lessonID;
        // Captures this lessonID, so a miss or failure replays the same lesson with Force true
        // after LessonResetDelay.
        Action ResetLesson = () => StartCoroutine(FuncGO.delayCoroutine(() => PlayLesson(lessonID), LessonResetDelay));
        // The clone goes under the template's parent and keeps its local placement. The template
        // itself is never played.
        TrackPlayController PlayController = Instantiate(Lessons[lessonID], Lessons[lessonID].transform.parent, false);
        PlayController.gameObject.SetActive(true);
        PlayController.cameraFollower = cameraFollower;
        // Points the spectrum processor at this clone's background music.
        SpectrumProcess.audioProcessor.audioSource = PlayController.TrackMusicPlayer.BackgroundAudioSource;
        PlayController.FireAndIce.isClap = ClapSoundPref.isClapOn();

        PlayController.OnTrackInitialized += () =>
        {
            if (StartCount != null)
                StartCount.Init(PlayController);
            if (Force)
            {
                ManualCameraMove.CameraFollower.trackingSpeed = 0.5f;
            }
            else
            {
                // When advancing, the camera tracks fast until tile 1 is stepped on, then slows to
                // 0.5. This needs the track to have at least two tiles.
                ManualCameraMove.CameraFollower.trackingSpeed = 2f;
                PlayController.Track.Tiles[1].Event.OnFootPrint.AddListener(() =>
                {
                    ManualCameraMove.CameraFollower.trackingSpeed = 0.5f;
                });
            }

            ManualCameraMove.ApplyMove(PlayController, Force);

            // For each jump tile with two tiles before it, stepping on the tile two back schedules
            // a pause. The delay is the footprint-time gap between the two preceding tiles minus
            // CountTime; for example, 1.0 − 0.6 − 0.1 pauses 0.3 s later.
            for (int i = 0; i < PlayController.Track.Tiles.Length; i++)
            {
                if (PlayController.Track.Tiles[i].Jump > 0f && PlayController.Track.Tiles[i].getTile(-2) != null)
                {
                    var tile = PlayController.Track.Tiles[i];
                    TileController NearJumpTile = PlayController.Track.Tiles[i].getTile(-1);
                    TileController LastNearJumpTile = PlayController.Track.Tiles[i].getTile(-2);
                    // Both listeners share this closure variable. Once the tile just before the
                    // jump is stepped on, the variable becomes a no-op, which cancels a pause that
                    // hasn't fired yet.
                    Action PauseAction = () =>
                    {
                        Pause();
                        HoldGuide.Show();
                    };
                    LastNearJumpTile.Event.OnFootPrint.AddListener(() =>
                    {
                        StartCoroutine(FuncGO.delayCoroutine(() =>
                        {
                            PauseAction();
                        }, NearJumpTile.FootprintTime - LastNearJumpTile.FootprintTime - PlayingLesson.FireAndIce.CountTime));
                    });
                    NearJumpTile.Event.OnFootPrint.AddListener(() =>
                    {
                        PauseAction = () => { };
                    });
                }
            }
        };

        PlayController.Init(0);

        // Besides restarting, showing the overload view blocks further miss restarts through
        // InitMissTap's activeSelf check. The next PlayLesson hides it again.
        InitMissTap(PlayController, () =>
        {
            OverLoadView.gameObject.SetActive(true);
            LessonMissed();
            ResetLesson();
        });

        PlayController.OnAddScore += (ScoreCountController.ScoreType ScoreType) =>
        {
            // Adds 1 for a Perfect and 0 for other score types, and only while the counter is
            // active in the hierarchy.
            if (PerfectCount != null && PerfectCount.gameObject.activeInHierarchy)
                PerfectCount.AddPerfect(ScoreType == ScoreCountController.ScoreType.Perfect ? 1 : 0);
        };

        PlayController.OnFail += () =>
        {
            LessonMissed();
            PlayController.FireAndIce.FailAnimation.enabled = true;
            // The music stops over LessonResetDelay, the same time ResetLesson waits before
            // replaying.
            PlayController.TrackMusicPlayer.Stop(LessonResetDelay);
            ResetLesson();
        };

        PlayController.OnComplete += () =>
        {
            // TrackGuideDescription needs an entry for every lesson. The last lesson hides its
            // text and ends the tutorial. Other lessons wait NextLessonDelay, then start the next
            // lesson without Force and show its text 0.4 s later.
            if (lessonID == Lessons.Length - 1)
            {
                TrackGuideDescription[lessonID].Hide();
                TutorialCompleted();
            }
            else
            {
                StartCoroutine(FuncGO.delayCoroutine(() =>
                {
                    TrackGuideDescription[lessonID].Hide();
                    int NextLesson = lessonID + 1;
                    PlayLesson(NextLesson, false);
                    StartCoroutine(FuncGO.delayCoroutine(() => TrackGuideDescription[NextLesson].Show(), 0.4f));
                }, NextLessonDelay));
            }
        };

        PlayController.TrackMusicPlayer.OnMusicDataLoaded.AddListener(() =>
        {
            StartCoroutine(FuncGO.JumpFrame(() =>
            {
                // OnStarted is attached before BeginPlay is called, inside the deferred callback.
                PlayController.OnStarted += () =>
                {
                    // If the track has an immortal start and no seek, playing waits until the tile
                    // at Seek + ImmortalStart is stepped on, and the countdown is skipped.
                    bool GreenStart = PlayController.Track.ImmortalStart > 0 && PlayController.Track.Seek <= 0;
                    if (GreenStart)
                    {
                        int ImmortalStart = PlayController.Track.Seek + PlayController.Track.ImmortalStart + 0;
                        PlayController.Track.Tiles[ImmortalStart].Event.OnFootPrint.AddListener(() =>
                        {
                            float CycleDuration = PlayController.Track.CycleDuration;
                            // The time since the track began is taken modulo one cycle, then
                            // folded into [−half, +half). With CycleDuration 2, 5.3 s gives 1.3,
                            // which becomes −0.7, while 4.4 s gives 0.4.
                            float DelayTime = (Time.time - PlayController.Track.TrackBeginTime) % CycleDuration;
                            DelayTime = DelayTime >= CycleDuration / 2 ? DelayTime - CycleDuration : DelayTime;
                            PlayController.StartPlay(DelayTime);
                        });
                    }
                    else
                    {
                        PlayController.StartPlay(0f);
                    }
                    if (!GreenStart && StartCount != null)
                        StartCount.StartCount();
                };
                PlayController.BeginPlay();
            }, 5));
        });

        PlayingLesson = PlayController;

    }
    public void Pause()
    {
        Pausing = true;
        // A timeScale of 0 freezes Time.time and scaled time, and the music is paused as well,
        // until Resume.
        Time.timeScale = 0;
        PlayingLesson.TrackMusicPlayer.Pause();
    }
    public void Resume()
    {
        Time.timeScale = 1;
        PlayingLesson.TrackMusicPlayer.Resume();
        Pausing = false;
    }
    /// <summary>
    /// Public but excluded from Unity serialization, so every scene load starts with it false.
    /// </summary>
    [NonSerialized]
    public bool Pausing;
    public void FlipFireAndIceDown()
    {
        // A press during a hold-guide pause first resumes and hides the guide, then goes to the
        // lesson as a normal press.
        if (Pausing)
        {
            Resume();
            HoldGuide.Hide();
        }
        if (PlayingLesson != null)
        {
            PlayingLesson.FlipFireAndIceDown();
        }
    }
    public void FlipFireAndIceUp()
    {
        if (PlayingLesson != null)
        {
            bool Success = PlayingLesson.FlipFireAndIceUp();
            TileController Tile = PlayingLesson.FireAndIce.Tile.getTile(1);
            // Releasing too early in front of a jump, with RotateAngle above 0, pauses again with
            // the guide, so the player has to press and hold once more.
            if (Tile != null && Tile.Jump > 0 && !Success && PlayingLesson.FireAndIce.RotateAngle > 0)
            {
                Pause();
                HoldGuide.Show();
            }
        }
    }
    [NonSerialized]
    public bool ClosedScene;
    private int CurrentLessonID;
    private void InitMissTap(TrackPlayController PlayController, Action OnMissed)
    {
        // Miss taps right before a jump are ignored; 3 and 4 blink red with longer fades, and 4 or
        // more restarts the lesson, but only once the start countdown has finished and no reset
        // is pending (the overload view shows one).
        Color MissTapColor = FuncStr.parseColor("ee4c4c");
        PlayController.OnMissTap += (int MissTap) =>
        {
            TileController NextTile = PlayController.FireAndIce.Tile.getTile(1);
            if (NextTile != null && NextTile.Jump > 0) return;

            if (MissTap == 1 || MissTap == 2)
            {

            }
            else if (MissTap == 3)
            {
                TutorialSceneController.i.SpeedChangeBlink.Blink(MissTapColor, 0.5f, 0.2f);
            }
            else if (MissTap == 4)
            {
                TutorialSceneController.i.SpeedChangeBlink.Blink(MissTapColor, 1f, 0.2f);
            }

            if (MissTap >= 4)
            {
                if (PlayController.FireAndIce.StartCountController.StartCountComplete && !OverLoadView.gameObject.activeSelf)
                    OnMissed();
            }
        };
    }

    public void LessonMissed()
    {
    }
    public void LessonCompleted()
    {
    }
    public void TutorialCompleted()
    {
        // After 1 s the skip button is hidden and the congratulation view opens.
        StartCoroutine(FuncGO.delayCoroutine(() =>
        {
            SkipButton.gameObject.SetActive(false);
            CongratulationView.Show();
        }, 1f));
    }
    /// <summary>
    /// Returns to whichever screen opened the tutorial; the guard makes repeat presses do nothing,
    /// and a hold guide's pause is lifted first so the delayed switches run.
    /// "Setting", "Select Song" and "Select Album" wait 0.4 s for the cover animation; any other
    /// value is loaded as a scene name at once; an empty value goes to song select with the first
    /// album.
    /// </summary>
    public void BackButton()
    {
        if (ClosedScene) return;
        ClosedScene = true;
        if (Pausing)
        {
            Resume();
        }
        if (LastScreen != null && LastScreen.Length > 0)
        {
            if (LastScreen.Equals("Setting"))
            {
                CoverAll.SetBackground(SettingController.GetBackgroundImage());
                CoverAll.AnimOut();
                StartCoroutine(FuncGO.delayCoroutine(() =>
                {
                    SceneSwitch.Setting();
                }, 0.4f));
            }
            else if (LastScreen.Equals("Select Song"))
            {
                CoverAll.SetBackground(SettingController.GetBackgroundImage());
                CoverAll.AnimOut();
                StartCoroutine(FuncGO.delayCoroutine(() =>
                {
                    SceneSwitch.SelectSong(loadingAmount => { }, async => async.allowSceneActivation = true, 0f);
                }, 0.4f));
            }
            else if (LastScreen.Equals("Select Album"))
            {
                CoverAll.SetBackground(SettingController.GetBackgroundImage());
                CoverAll.AnimOut();
                StartCoroutine(FuncGO.delayCoroutine(() =>
                {
                    SceneSwitch.SelectAlbum(loadingAmount => { }, async => async.allowSceneActivation = true, 0f);
                }, 0.4f));
            }
            else
            {
                // Unlike the named screens, this path takes its background from
                // SelectAlbumController.
                CoverAll.SetBackground(SelectAlbumController.GetBackgroundImage());
                CoverAll.AnimOut();
                SceneManager.LoadScene(LastScreen);
            }
        }
        else
        {
            CoverAll.SetBackground(SettingController.GetBackgroundImage());
            CoverAll.AnimOut();
            SelectSongController.AlbumID = 0;
            SceneSwitch.SelectSong(loadingAmount => { }, async => async.allowSceneActivation = true, 0.33f);
        }
    }
}
