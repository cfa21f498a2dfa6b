/*
 * Fills the results screen from the run held by GameplayController. It pays out diamond and EXP
 * rewards, including a first-play bonus, and keeps best-score records for the current mode.
 * Outside trial runs it also reports the result. Init must run before Start, because Start fills
 * the diamond gauge from the Score that Init stores; ScoreCount likewise only counts up once Init
 * has built its tween. Show, SpineAnimShow and AnimOut drive the Spine and popup animations.
 * Replay and NextLevel play the out animation, then hand control back to GameplayController.
 */
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameCompleteController : MonoBehaviour
{
    public Image AlbumIcon;
    public Text SongName;
    public Text SongRate;

    public Text ScoreText;
    public Text RankText;
    public Text PerfectText, ComboText, GreatText, BadText;
    public Text DiamondText;
    public Text RewardDiamondText;
    public Text EXPText;

    public Image Background;
    public Popup popup;
    /// <summary>
    /// Snapshot handed to GlobalFunction.LevelCompleted. Its EXP is floored at 0.
    /// </summary>
    public class GameCompleteValue
    {
        public ModePref.Mode mode;
        public int Score;
        public int Perfect;
        public int BestCombo;
        public int Great;
        public int Bad;
        public int EXP;
    }
    public SkeletonGraphic[] SpineAnims;
    public Sprite spRedDimamond, spBlueDiamond;
    public Image imgDiamond;
    public Text txtRank;
    public Color colorHard, colorEasy;

    public GameObject content;
    public GameObject top;

    /// <summary>
    /// Does nothing until Init replaces it, so calling ScoreCount before Init leaves the score text
    /// unchanged.
    /// </summary>
    private System.Action CountScore = () => { };
    private int Score;
    /// <summary>
    /// Set once Replay or NextLevel commits to leaving, so repeat presses return early. It is
    /// cleared again when a replay is refused.
    /// </summary>
    bool ButtonClicked;
    void Start()
    {
        // Moving this object to the end of its parent's child list makes it draw over its UI
        // siblings.
        transform.SetAsLastSibling();
        ShowDiamondScore(Score);
    }
    public void Init()
    {
        Background.sprite = null;
        Background.sprite = GameplayController.i.BackgroundImage.sprite;
        DanceTree.Song Song = GameplayController.playingInfo.Song;
        AlbumIcon.sprite = SongList.danceTree.Albums[SelectSongController.AlbumID].GetIcon();
        SongName.text = Song.SongName;
        SongRate.text = ModePref.mode == ModePref.Mode.Easy ? "Easy " + Song.EasyRate.ToString() : "Hard " + Song.HardRate.ToString();
        txtRank.text = ModePref.mode == ModePref.Mode.Easy ? "Easy " + Song.EasyRate.ToString() : "Hard " + Song.HardRate.ToString();
        if (ModePref.mode == ModePref.Mode.Easy)
        {
            txtRank.color = colorEasy;
            imgDiamond.sprite = spBlueDiamond;
        }
        else
        {
            txtRank.color = colorHard;
            imgDiamond.sprite = spRedDimamond;
        }
        ScoreText.text = FuncScore.ScoreToString(0);
        // The running score is rounded to an int. Both the record check and the rank use this
        // rounded value.
        Score = Mathf.RoundToInt((float) GameplayController.i.ScoreCount.Score);
        // The text count-up from 0 to Score over 1.2 s is only built here. It runs later, when
        // ScoreCount is called.
        CountScore = () => TweenAction.addTweenAction(gameObject, value => ScoreText.text = FuncScore.ScoreToString(Mathf.RoundToInt(value)), new Vector2(0, Score), 1.2f);
        DanceTree.Song.SongRank OriginRank = GetRankFromScore(Score);
        RankText.text = OriginRank.ToString();
        PerfectText.text = GameplayController.i.ScoreCount.Perfect.ToString();
        ComboText.text = GameplayController.i.ScoreCount.BestCombo.ToString();
        GreatText.text = GameplayController.i.ScoreCount.Great.ToString();
        BadText.text = GameplayController.i.ScoreCount.Bad.ToString();
        long Coin = CoinPref.getCoin();
        // Pads the coin count so short numbers keep their width: 7 shows as "  7  ", 42 as " 42 ",
        // and 100 or more with no padding.
        DiamondText.text = Coin < 10 ? "  " + Coin + "  " : Coin < 100 ? " " + Coin + " " : Coin.ToString();
        int BonusDiamond = 0;
        int BonusEXP = 0;
        // A song whose rank for the current mode is still N gets the first-play EXP and diamond
        // bonus. Trial runs get no bonus at all.
        if (!GameplayController.playingInfo.Trial)
        {
            if (ModePref.mode == ModePref.Mode.Easy)
            {
                if (Song.EasyRank == DanceTree.Song.SongRank.N)
                {
                    BonusEXP += FuncUserLevel.FirstPlayEXP;
                    BonusDiamond += FuncUserLevel.FirstPlayDiamond;
                }
            }
            else
            {
                if (Song.HardRank == DanceTree.Song.SongRank.N)
                {
                    BonusEXP += FuncUserLevel.FirstPlayEXP;
                    BonusDiamond += FuncUserLevel.FirstPlayDiamond;
                }
            }
            if (BonusEXP > 0)
                UserLevelList.EXP.value += BonusEXP;
        }

        // Coins are added and every coin view is refreshed only on non-trial runs, and only when
        // the reward plus bonus is positive.
        if (!GameplayController.playingInfo.Trial && GameplayController.i.RewardDiamond + BonusDiamond > 0)
        {
            CoinPref.addCoin(GameplayController.i.RewardDiamond + BonusDiamond);
            CoinViewController.UpdateUIAll(0f, 0.6f);
        }

        // These texts are set on trial runs too. The EXP shown never goes below 0.
        RewardDiamondText.text = "+ " + (GameplayController.i.RewardDiamond + BonusDiamond);
        EXPText.text = "+" + Mathf.Max(GameplayController.i.EXP + BonusEXP, 0) + " EXP";

        if (!GameplayController.playingInfo.Trial)
        {
            // The counts are stored only when the score equals or beats the saved best for this
            // mode. A tie overwrites the stored counts as well.
            if (Score >= (ModePref.mode == ModePref.Mode.Easy ? Song.EasyScorePreference.value : Song.HardScorePreference.value))
            {
                if (ModePref.mode == ModePref.Mode.Easy)
                {
                    Song.EasyScorePreference.value = Score;
                    // The rank changes only when the stored enum value is not above the new one,
                    // so it never moves down in enum order.
                    if (Song.EasyRank <= OriginRank)
                        Song.EasyRank = OriginRank;
                    Song.EasyPerfectPreference.value = GameplayController.i.ScoreCount.Perfect;
                    Song.EasyComboPreference.value = GameplayController.i.ScoreCount.BestCombo;
                    Song.EasyGreatPreference.value = GameplayController.i.ScoreCount.Great;
                    Song.EasyBadPreference.value = GameplayController.i.ScoreCount.Bad;
                }
                else
                {
                    Song.HardScorePreference.value = Score;
                    if (Song.HardRank <= OriginRank)
                        Song.HardRank = OriginRank;
                    Song.HardPerfectPreference.value = GameplayController.i.ScoreCount.Perfect;
                    Song.HardComboPreference.value = GameplayController.i.ScoreCount.BestCombo;
                    Song.HardGreatPreference.value = GameplayController.i.ScoreCount.Great;
                    Song.HardBadPreference.value = GameplayController.i.ScoreCount.Bad;
                }
            }
            // Reported after every non-trial run, whether or not a new best was set.
            GlobalFunction.LevelCompleted(new GameCompleteValue
            {
                mode = ModePref.mode,
                Score = Score,
                Perfect = GameplayController.i.ScoreCount.Perfect,
                BestCombo = GameplayController.i.ScoreCount.BestCombo,
                Great = GameplayController.i.ScoreCount.Great,
                Bad = GameplayController.i.ScoreCount.Bad,
                EXP = Mathf.Max(GameplayController.i.EXP, 0)
            });
        }
    }

    public void ShowDiamondScore(int score)
    {
        imgDiamond.fillAmount = 0;
        StartCoroutine(Round(score));
    }

    IEnumerator Round(int score)
    {
        // The fill target is score / 1,000,000, and each fixed step adds 1% of it. For example,
        // 850000 gives target 0.85 in steps of 0.0085, so the fill takes about 100 fixed steps. A
        // score of 0 makes the target 0, which equals the initial fill, so the loop never runs.
        float target = score / 1000000f;
        float deltaT = 0.01f * target;
        float value = 0;
        while (imgDiamond.fillAmount != target)
        {
            yield return new WaitForFixedUpdate();
            value += deltaT;
            // Clamping value makes the last step land exactly on target, which lets the equality
            // test end the loop.
            if (value > target)
            {
                value = target;
            }
            imgDiamond.fillAmount = Mathf.Lerp(0, target, value / target);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
        foreach (SkeletonGraphic SpineAnim in SpineAnims)
        {
            // Clearing the tracks before the popup opens means SpineAnimShow starts from an empty
            // state.
            SpineAnim.AnimationState.ClearTracks();
        }
        popup.show();
    }
    public void SpineAnimShow()
    {
        foreach (SkeletonGraphic SpineAnim in SpineAnims)
        {
            SpineAnim.AnimationState.SetAnimation(0, "in", false);
            // Queues a looping "idle" to follow "in" on the same track, with no extra delay.
            SpineAnim.AnimationState.AddAnimation(0, "idle", true, 0f);
        }
    }
    public void ScoreCount()
    {
        CountScore();
    }

    public void AnimOut()
    {
        foreach (SkeletonGraphic SpineAnim in SpineAnims)
        {
            SpineAnim.AnimationState.SetAnimation(0, "out", false);
        }
        popup.hide();
    }
    /// <summary>
    /// Fixed thresholds: 1,000,000 or more gives S, 950000 gives A, 750000 gives B, 300000 gives C,
    /// and 299999 gives D.
    /// </summary>
    public static DanceTree.Song.SongRank GetRankFromScore(int Score)
    {
        if (Score >= 1000000)
            return DanceTree.Song.SongRank.S;
        else if (Score >= 900000)
            return DanceTree.Song.SongRank.A;
        else if (Score >= 700000)
            return DanceTree.Song.SongRank.B;
        else if (Score >= 300000)
            return DanceTree.Song.SongRank.C;
        else
            return DanceTree.Song.SongRank.D;
    }
    public void Replay()
    {
        if (ButtonClicked)
        {
            return;
        }
        // A non-null result means a level-up popup opened instead, so the press is used up without
        // leaving. The flag stays clear, so the next press tries again.
        if (LevelUpPopupController.ShowPopup(GameplayController.i.PopupCanvas) != null)
        {
            ButtonClicked = false;
            return;
        }
        ButtonClicked = true;
        // When the game can't replay, the not-enough-key popup opens and the flag is cleared. The
        // interstitial below still shows on this path.
        if (GameplayController.i.IsReplayable())
        {
            AnimOut();
            // Waits 0.7 s, through the real-time delay helper, so the out animations play before
            // the replay starts.
            StartCoroutine(FuncGO.delayCoroutineRealtime(() =>
            {
                GameplayController.i.Replay();
            }, 0.7f));
        }
        else
        {
            NotEnoughKeyPopupController.ShowPopup();
            ButtonClicked = false;
        }
        // Runs on every press that passes the two early returns, whether or not the replay went
        // ahead.
        Bridge.instance.ShowInterstitial();
    }
    public void NextLevel()
    {
        if (ButtonClicked)
        {
            return;
        }
        if (LevelUpPopupController.ShowPopup(GameplayController.i.PopupCanvas) != null)
        {
            ButtonClicked = false;
            return;
        }
        ButtonClicked = true;

        // Unlike Replay, leaving for the song menu has no replayability check and shows no
        // interstitial.
        AnimOut();
        StartCoroutine(FuncGO.delayCoroutineRealtime(() =>
        {
            GameplayController.i.SelectSongMenu();
        }, 0.7f));
    }
    public void Share()
    {
        GlobalFunction.Share();
    }
}
