/*
 * Runs one play of the Gameplay scene for the song in the static playingInfo. Start wires the
 * track's score, fail and complete events and inits the track with a seek count carried over a
 * continue. Once music data has loaded, it starts the count-in and the play. A fail stops the
 * music and offers a continue: accepting stores the current scores and reloads the scene, and
 * declining ends the play. EndPlay grants EXP unless it is a trial, then shows the complete, game
 * over or trial-buy screen.
 */
using System;
using System.Linq;
using DanceTree;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The Gameplay scene's start: plays the track of the song in playingInfo, offers the continue on a
/// fail and opens the results when the play ends.
/// </summary>
public class GameplayController : MonoBehaviour
{
    public class PlayingInfo
    {
        public Song Song;
        public bool Trial;
    }

    /// <summary>
    /// Set in Awake, so it holds the most recently woken instance.
    /// </summary>
    public static GameplayController i;
    public static PlayingInfo playingInfo = new PlayingInfo();
    public static int GameplayCount;

    public TrackPlayController Track;
    public Image BackgroundImage;
    public ScoreCountController ScoreCount;
    public StartCountController StartCount;
    public TimeCountController TimeCount;
    public SaveMeController SaveMe;
    public TrialBuyController TrialBuy;
    public GameOverController GameOverUI;
    public GameCompleteController GameCompleteUI;
    public RectTransform PopupCanvas;
    public int RewardDiamond;
    public int EXP;

    [NonSerialized]
    public bool _DoneGame;

    void Awake()
    {
        i = this;
    }

    void Start()
    {
        GameplayCount++;
        Track.OnAddScore += ScoreCount.AddScore;
        // A continued play resumes from the tile where it failed, one score value a step.
        int seek = ScoreCountController.InitScoresValue != null ? ScoreCountController.InitScoresValue.Count : 0;
        Track.OnFail += () =>
        {
            // _DoneGame is set on both fail and complete, and Program's play loop stops on it.
            _DoneGame = true;
            Track.FireAndIce.FailAnimation.enabled = true;
            Track.TrackMusicPlayer.Stop(0.5f);
            SaveMe.Show(() =>
            {
                ScoreCountController.InitScoresValue = ScoreCount.ScoresValue;
                Replay();
            }, () => EndPlay(false));
        };
        Track.OnComplete += () =>
        {
            _DoneGame = true;
            EndPlay(true);
        };
        Track.FireAndIce.isClap = ClapSoundPref.isClapOn();
        Track.Init(seek);
        ScoreCount.Init();
        Track.TrackMusicPlayer.OnMusicDataLoaded.AddListener(() =>
        {
            // For seek 3, Skip(1) leaves out tile 0, tiles 1, 2 and 3 are summed, and StartPlay
            // gets minus that total.
            Track.OnStarted += () =>
            {
                // The music starts as far in as the skipped tiles last, so each tile keeps its
                // music time.
                Track.StartPlay(-Track.Track.Tiles.Skip(1).Take(seek).Sum(tile => tile.TileDuration));
                StartCount.StartCount();
            };
            StartCount.Init(Track);
            Track.BeginPlay();
        });
    }

    void Update()
    {
        if (TimeCount)
        {
            // Progress is the current tile index over the last index; on a 13-tile track, tile 6
            // gives 6 / 12 = 0.5, and the float cast keeps the division from truncating.
            TimeCount.SetAmount((float)Track.FireAndIce.Tile.Index / (Track.Track.Tiles.Length - 1));
        }
    }

    private void EndPlay(bool completed)
    {
        if (!playingInfo.Trial)
        {
            // Negative EXP adds nothing, and trial plays earn none.
            UserLevelList.EXP.value += Mathf.Max(EXP, 0);
        }
        if (completed)
        {
            // The results are set up on every completion, trial or not, but only shown below for a
            // full play.
            GameCompleteUI.Init();
        }
        // A trial shows game over and the trial-buy offer whether or not it completed.
        if (playingInfo.Trial)
        {
            GameOverUI.Init();
            TrialBuy.Show(completed);
        }
        else if (completed)
        {
            GameCompleteUI.Show();
        }
        else
        {
            GameOverUI.Show();
        }
    }

    public bool IsReplayable()
    {
        return PlayLifePref.FullKey > 0;
    }

    public void Replay()
    {
        SceneManager.LoadScene("Gameplay");
    }

    public void SelectSongMenu()
    {
        SceneSwitch.SelectSong(loadingAmount => { }, async => async.allowSceneActivation = true, 0f);
    }

    public void Pause()
    {
        // Time scale 0 stops game-time delays such as delayCoroutine, while real-time delays still
        // run.
        Time.timeScale = 0;
        Track.TrackMusicPlayer.Pause();
    }

    public void Resume()
    {
        Time.timeScale = 1;
        Track.TrackMusicPlayer.Resume();
    }
}
