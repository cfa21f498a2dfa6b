/*
 * Fills and shows the game-over popup for a failed run. It copies the gameplay background, sets
 * the album icon, and prepares the score and EXP text. For a non-trial play it saves a new best
 * for the current mode and reports the run through GlobalFunction.LevelFail. Show runs Init before
 * activating the object and opening the popup. The score count-up is prepared in Init but only
 * runs when ScoreCount is called. Replay and NextLevel share the ButtonClicked flag to ignore
 * repeated presses, and either one may first give way to a level-up popup.
 */
using System;
using System.Linq;
using DanceTree;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class GameOverController : MonoBehaviour
{
    public Image AlbumIcon;
    public Text ScoreText;
    public Text EXPText;
    public Image Background;
    public SkeletonGraphic CenterSpineAnimation;

    public Popup popup;
    public ScaleDown mapScaleDown;

    /// <summary>
    /// Set once a navigation press has been accepted. It is cleared again whenever a popup takes
    /// over, so the player can press again afterward.
    /// </summary>
    private bool ButtonClicked;

    /// <summary>
    /// Starts as a no-op, so a ScoreCount call before Init does nothing.
    /// </summary>
    private Action CountScore = () => { };

    private void Start()
    {
        transform.SetAsLastSibling();
    }

    public void Init()
    {
        Background.sprite = null;
        Background.sprite = GameplayController.i.BackgroundImage.sprite;

        Song playingSong = GameplayController.playingInfo.Song;

        // The accumulated score is a double. It is rounded to the nearest whole number through
        // float, so the shown and saved score agree; for example 123456.6 becomes 123457.
        int Score = Mathf.RoundToInt((float) GameplayController.i.ScoreCount.Score);
        int rank = (int) GameCompleteController.GetRankFromScore(Score);

        AlbumIcon.sprite = SongList.danceTree.Albums[SelectSongController.AlbumID].GetLockIcon();
        // Shows "000000" until the count-up runs.
        ScoreText.text = FuncScore.ScoreToString(0);
        // Deferred: tweens from 0 to Score over 0.7 s, rounding and zero-padding each intermediate
        // value.
        CountScore = () =>
        {
            TweenAction.addTweenAction(gameObject, (value) =>
            {
                ScoreText.text = FuncScore.ScoreToString(Mathf.RoundToInt(value));
            }, new Vector2(0, Score), 0.7f);
        };
        // A negative EXP is shown as "+0 EXP".
        EXPText.text = "+" + Mathf.Max(GameplayController.i.EXP, 0) + " EXP";

        if (!GameplayController.playingInfo.Trial)
        {
            // The threshold is the current mode's best. An equal score also overwrites, so ties
            // refresh the stored counts.
            if (Score >= (ModePref.mode == ModePref.Mode.Easy ? playingSong.EasyScorePreference.value : playingSong.HardScorePreference.value))
            {
                // Score and the perfect, combo, great and bad counts are written together for one
                // mode, so the stored counts always belong to the stored best.
                if (ModePref.mode == ModePref.Mode.Easy)
                {
                    playingSong.EasyScorePreference.value = Score;
                    playingSong.EasyPerfectPreference.value = GameplayController.i.ScoreCount.Perfect;
                    playingSong.EasyComboPreference.value = GameplayController.i.ScoreCount.BestCombo;
                    playingSong.EasyGreatPreference.value = GameplayController.i.ScoreCount.Great;
                    playingSong.EasyBadPreference.value = GameplayController.i.ScoreCount.Bad;
                }
                else
                {
                    playingSong.HardScorePreference.value = Score;
                    playingSong.HardPerfectPreference.value = GameplayController.i.ScoreCount.Perfect;
                    playingSong.HardComboPreference.value = GameplayController.i.ScoreCount.BestCombo;
                    playingSong.HardGreatPreference.value = GameplayController.i.ScoreCount.Great;
                    playingSong.HardBadPreference.value = GameplayController.i.ScoreCount.Bad;
                }
            }

            // Reported on every non-trial failure, whether or not the best changed. EXP is clamped
            // at zero, the same as on screen.
            GlobalFunction.LevelFail(new GameFailValue
            {
                mode = ModePref.mode,
                Score = Score,
                Perfect = GameplayController.i.ScoreCount.Perfect,
                BestCombo = GameplayController.i.ScoreCount.BestCombo,
                Great = GameplayController.i.ScoreCount.Great,
                Bad = GameplayController.i.ScoreCount.Bad,
                EXP = Mathf.Max(GameplayController.i.EXP, 0),
            });
        }
    }
    
    public void Show()
    {
        Init();
        gameObject.SetActive(true);
        popup.show();
        mapScaleDown.ShowMap();
    }

    public void CenterAnimationShow()
    {
        CenterSpineAnimation.AnimationState.SetAnimation(0, "in", false);
        CenterSpineAnimation.AnimationState.AddAnimation(0, "idle", true, 0);
    }

    public void CenterAnimationHide()
    {
        CenterSpineAnimation.AnimationState.SetAnimation(0, "out", false);
    }

    public void ScoreCount()
    {
        CountScore.Invoke();
    }

    public void AnimOut()
    {
        popup.hide();
    }

    public void Replay()
    {
        if (ButtonClicked)
        {
            return;
        }

        // If a level-up popup appears, this press is used up on it and the flag stays clear; the
        // player has to press again.
        if (LevelUpPopupController.ShowPopup(GameplayController.i.PopupCanvas))
        {
            ButtonClicked = false;
            return;
        }
        
        ButtonClicked = true;
        
        // A replay costs one key. The popup's hide animation gets 0.55 s of real time before the
        // replay starts.
        if (GameplayController.i.IsReplayable())
        {
            PlayLifePref.AddFullKey(-1);
            AnimOut();
            StartCoroutine(FuncGO.delayCoroutineRealtime(() => { GameplayController.i.Replay(); }, 0.55f));
        }
        else
        {
            // Without enough keys the flag is cleared, so the button works again after the popup.
            NotEnoughKeyPopupController.ShowPopup();
            ButtonClicked = false;
        }
        // Reached on both the replay and no-key paths, but not after the early returns above.
        Bridge.instance.ShowInterstitial();
    }

    public void NextLevel()
    {
        if (ButtonClicked)
        {
            return;
        }
        
        if (LevelUpPopupController.ShowPopup(GameplayController.i.PopupCanvas))
        {
            ButtonClicked = false;
            return;
        }
        ButtonClicked = true;
        AnimOut();
        // Uses the same 0.55 s real-time wait as Replay so the popup can finish hiding.
        StartCoroutine(FuncGO.delayCoroutineRealtime(() => { GameplayController.i.SelectSongMenu(); }, 0.55f));
    }

    public void Share()
    {
        GlobalFunction.Share();
    }

    /// <summary>
    /// Data for one failed run, built in Init and passed to LevelFail: the mode, score, hit counts,
    /// best combo and EXP.
    /// </summary>
    public class GameFailValue
    {
        public ModePref.Mode mode;

        public int Score;
        public int Perfect; 
        public int BestCombo;
        public int Great;
        public int Bad;
        public int EXP;
    }
}
