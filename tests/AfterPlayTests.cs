/*
 * Checks what follows a play: the rewards and rank on the complete screen, the fail flow from the
 * continue offer to the game-over screen, continuing from the failed tile, the unlock offer after
 * trial plays, pausing, and the coin balance. Each test starts from World.Reset. It builds a
 * gameplay with World.Gameplay, drives it with World.Play and moves time forward with Frames, so
 * every assertion reads state after simulated frames, not after real waiting. A replay or reset
 * shows up as a new GameplayController.i, which appears only after World.RunUntil has run enough
 * frames for the scene load.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class AfterPlayTests
{
    /// <summary>
    /// Runs before every test because xUnit builds a new instance of the class for each one, so
    /// coins, keys, EXP and scores start from the reset state each time.
    /// </summary>
    public AfterPlayTests() => World.Reset();

    /// <summary>
    /// World.Play with stopAt leaves that tile untapped, so the play fails there; TrackTests sees
    /// stopAt 6 end on tile 5. The assert makes every caller start inside the continue offer's
    /// countdown.
    /// </summary>
    static GameplayController FailedPlay(int stopAt = 0, DanceTree.Song song = null, bool trial = false)
    {
        var gameplay = World.Gameplay(song, trial);
        World.Play(gameplay, stopAt: stopAt);
        Assert.True(gameplay.SaveMe.gameObject.activeSelf);
        return gameplay;
    }

    [Fact]
    public void CompletingPaysTheFirstClearBonusOnceSavesTheBestForTheModeAndShowsTheRank()
    {
        var gameplay = World.Gameplay();
        World.Play(gameplay);
        var screen = gameplay.GameCompleteUI;
        Assert.True(screen.gameObject.activeSelf);
        Assert.Equal("S", screen.RankText.text);
        // The first clear pays 23 diamonds and 110 EXP; the second clear below pays only 3 and 10,
        // so 20 diamonds and 100 EXP are a once-only bonus.
        Assert.Equal("+ 23", screen.RewardDiamondText.text);
        Assert.Equal("+110 EXP", screen.EXPText.text);
        Assert.Equal(23, CoinPref.getCoin());
        Assert.Equal(110, UserLevelList.EXP.value);
        // Only the mode in effect, Easy here, gets the best score and rank; the Hard best stays 0.
        Assert.Equal(1000000, World.FreeSong.EasyScorePreference.value);
        Assert.Equal(DanceTree.Song.SongRank.S, World.FreeSong.EasyRank);
        Assert.Equal(0, World.FreeSong.HardScorePreference.value);
        // ScoreCount starts the count-up; two simulated seconds let the label reach 1000000 and
        // the diamond fill reach 1.
        screen.ScoreCount();
        Frames.RunFor(2);
        Assert.Equal("1000000", screen.ScoreText.text);
        Assert.Equal(1f, screen.imgDiamond.fillAmount);

        // The level reached by the bonus EXP takes the first press.
        screen.Replay();
        // The first Replay press only opens the level-up popup and the same gameplay stays
        // current; the second press starts the replay.
        Assert.NotNull(Object.FindObjectOfType<LevelUpPopupController>());
        Assert.Same(gameplay, GameplayController.i);
        screen.Replay();
        // The replay loads the scene on a later frame, so the new controller appears only after
        // RunUntil has run up to 2 s of frames.
        Assert.True(World.RunUntil(() => GameplayController.i != gameplay, 2));

        gameplay = GameplayController.i;
        World.Play(gameplay);
        // Totals after two clears: 23 + 3 = 26 coins and 110 + 10 = 120 EXP.
        Assert.Equal("+ 3", gameplay.GameCompleteUI.RewardDiamondText.text);
        Assert.Equal("+10 EXP", gameplay.GameCompleteUI.EXPText.text);
        Assert.Equal(26, CoinPref.getCoin());
        Assert.Equal(120, UserLevelList.EXP.value);
    }

    [Fact]
    public void FailingSavesTheBestOfTheCurrentModeOnly_ReplaySpendsAKeyOrShowsTheNotEnoughKeysPopup()
    {
        // In Hard mode with an Easy best of 900000, a fail must write only the Hard best and leave
        // the Easy one as it was.
        ModePref.mode = ModePref.Mode.Hard;
        World.FreeSong.EasyScorePreference.value = 900000;
        var gameplay = FailedPlay(stopAt: 4);
        // The continue offer times out after 3 s.
        Frames.RunFor(2.9f);
        // At 2.9 s the offer is still counting and no game-over screen shows; 0.2 s more passes
        // the 3 s mark.
        Assert.False(gameplay.GameOverUI.gameObject.activeSelf);
        Frames.RunFor(0.2f);
        var screen = gameplay.GameOverUI;
        Assert.True(screen.gameObject.activeSelf);
        // The score is rounded to compare with the saved best. It must lie above 0 and below the
        // Easy best, so the two saved values can be told apart.
        int score = Mathf.RoundToInt((float)gameplay.ScoreCount.Score);
        Assert.InRange(score, 1, 899999);
        Assert.Equal(score, World.FreeSong.HardScorePreference.value);
        Assert.Equal(900000, World.FreeSong.EasyScorePreference.value);
        // A fail pays 10 EXP, where a first clear pays 110.
        Assert.Equal(10, UserLevelList.EXP.value);

        Frames.RunFor(1.5f);
        screen.Replay();
        // Replay from the game-over screen spends one key, leaving 4, and then starts a new
        // gameplay.
        Assert.Equal(4, PlayLifePref.FullKey);
        Assert.True(World.RunUntil(() => GameplayController.i != gameplay, 2));

        gameplay = FailedPlay();
        // No pressed late in the countdown ends the play once.
        Frames.RunFor(2.5f);
        gameplay.SaveMe.No();
        Frames.RunFor(1);
        // EXP goes from 10 to 20, so this second fail paid once, although No was pressed late in
        // the countdown.
        Assert.Equal(20, UserLevelList.EXP.value);
        // Taking 10 from 4 keys gives 0, not -6, so Replay then has no key to spend.
        PlayLifePref.AddFullKey(-10);
        Assert.Equal(0, PlayLifePref.FullKey);
        gameplay.GameOverUI.Replay();
        Frames.RunFor(1);
        Assert.NotNull(Object.FindObjectOfType<NotEnoughKeyPopupController>());
        // Without a key the popup opens and no new gameplay starts.
        Assert.Same(gameplay, GameplayController.i);
    }

    [Fact]
    public void ContinuingResumesAtTheFailedTileWithTheScoreKept()
    {
        // The play fails at tile 5, and the score at that point is kept to compare after
        // continuing.
        var gameplay = FailedPlay(stopAt: 5);
        double score = gameplay.ScoreCount.Score;
        // Continue pressed a second in, with an ad that outlasts the countdown: the offer still
        // continues, not fails.
        Frames.RunFor(1);
        var ad = GoogleMobileAds.Api.RewardBasedVideoAd.Instance;
        ad.LoadAd(new GoogleMobileAds.Api.AdRequest.Builder().Build(), GlobalVariable.rewardedvideo);
        // This handler runs 3.5 s of frames while the ad is opening, which is longer than the 3 s
        // countdown.
        System.EventHandler<System.EventArgs> longAd = (sender, e) => Frames.RunFor(3.5f);
        ad.OnAdOpening += longAd;
        gameplay.SaveMe.SaveMe();
        // Removed so that no later ad in the test runs extra frames.
        ad.OnAdOpening -= longAd;
        Assert.False(gameplay.GameOverUI.gameObject.activeSelf);
        // No EXP is paid because the play did not end.
        Assert.Equal(0, UserLevelList.EXP.value);
        Assert.True(World.RunUntil(() => GameplayController.i != gameplay, 2));

        gameplay = GameplayController.i;
        // The new play resumes on tile 4, the last one stepped, with the score and the 4 Perfect
        // grades restored.
        Assert.Equal(4, gameplay.Track.FireAndIce.Tile.Index);
        Assert.Equal(score, gameplay.ScoreCount.Score);
        Assert.Equal(4, gameplay.ScoreCount.Perfect);
        // Tile 5 is stepped at the music time of an uninterrupted play: 2 s count-in, 2 s of tiles.
        float musicAtTile5 = 0;
        // The listener is added before World.Play, so it catches the footprint on tile 5 of the
        // resumed play; the ±0.05 s window allows for frame steps.
        gameplay.Track.Track.Tiles[5].Event.OnFootPrint.AddListener(() => musicAtTile5 = gameplay.Track.TrackMusicPlayer.BackgroundAudioSource.time);
        World.Play(gameplay);
        Assert.InRange(musicAtTile5, 3.95f, 4.05f);
        Assert.True(gameplay.GameCompleteUI.gameObject.activeSelf);
        // 12 Perfect grades in all: the 4 kept from before the fail plus 8 in the resumed play,
        // the same as the 12 steps of a full clear in TrackTests.
        Assert.Equal(12, gameplay.ScoreCount.Perfect);
    }

    [Fact]
    public void TheThirdTrialPlayOffersTheUnlockWhichNeedsEnoughCoins()
    {
        // Trial plays of this locked song must pay no EXP and save no score.
        var song = World.PricedSong;
        Assert.Equal(DanceTree.Song.SongStatus.Locked, song.status);
        var gameplay = World.Gameplay(song, trial: true);
        World.Play(gameplay);
        // The first trial play completes but shows the game-over screen instead of the unlock
        // offer; it shows 10 EXP without adding it.
        Assert.False(gameplay.TrialBuy.gameObject.activeSelf);
        Assert.True(gameplay.GameOverUI.gameObject.activeSelf);
        gameplay.GameOverUI.ScoreCount();
        Frames.RunFor(1);
        Assert.Equal(FuncScore.ScoreToString(1000000), gameplay.GameOverUI.ScoreText.text);
        Assert.Equal("+10 EXP", gameplay.GameOverUI.EXPText.text);
        Assert.Equal(0, UserLevelList.EXP.value);
        Assert.Equal(0, song.EasyScorePreference.value);

        // The second trial play fails, and there is still no offer.
        gameplay = FailedPlay(stopAt: 4, song: song, trial: true);
        gameplay.SaveMe.No();
        Assert.False(gameplay.TrialBuy.gameObject.activeSelf);
        Assert.True(gameplay.GameOverUI.gameObject.activeSelf);
        gameplay.GameOverUI.ScoreCount();
        Frames.RunFor(1);
        Assert.Equal(FuncScore.ScoreToString(Mathf.RoundToInt((float)gameplay.ScoreCount.Score)), gameplay.GameOverUI.ScoreText.text);
        Assert.NotEqual(FuncScore.ScoreToString(0), gameplay.GameOverUI.ScoreText.text);
        Assert.Equal(0, UserLevelList.EXP.value);

        // The third trial play, a fail at tile 0, shows the TrialBuy offer.
        gameplay = FailedPlay(song: song, trial: true);
        gameplay.SaveMe.No();
        Assert.True(gameplay.TrialBuy.gameObject.activeSelf);
        // With no coins, unlocking opens the not-enough-coins popup and the song stays locked.
        gameplay.TrialBuy.UnlockCoin();
        Assert.NotNull(Object.FindObjectOfType<NotEnoughCoinPopupController>());
        Assert.Equal(DanceTree.Song.SongStatus.Locked, song.status);

        // 250 coins pay for the unlock and leave 50, so the price is 200. The play stops being a
        // trial, and song 1 of album 0 becomes Available.
        CoinPref.addCoin(250);
        gameplay.TrialBuy.UnlockCoin();
        Assert.Equal(50, CoinPref.getCoin());
        Assert.False(GameplayController.playingInfo.Trial);
        Assert.True(gameplay.GameOverUI.gameObject.activeSelf);
        Assert.Equal(DanceTree.Song.SongStatus.Available, SongList.danceTree.Albums[0].Songs[1].status);
    }

    [Fact]
    public void PausingStopsTimeAndMusic_ContinueResumes_ResetSpendsAKey_SelectSongLeaves()
    {
        var gameplay = World.Gameplay();
        // The pause screen is looked up among the Canvas children, inactive ones included, and
        // exactly one must exist.
        var pause = Object.FindObjectOfType<Canvas>().GetComponentsInChildren<PauseUIController>(true).Single();
        var music = gameplay.Track.TrackMusicPlayer.BackgroundAudioSource;
        Frames.RunFor(1);
        Assert.True(music.isPlaying);
        pause.Show();
        // Time, orbit angle and music time are captured after Show. With timeScale 0, none of them
        // may change over 0.5 s of frames.
        float time = Time.time, angle = gameplay.Track.FireAndIce.RotateAngle, played = music.time;
        Frames.RunFor(0.5f);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(time, Time.time);
        Assert.Equal(angle, gameplay.Track.FireAndIce.RotateAngle);
        Assert.Equal(played, music.time);

        pause.Continue();
        // The checks run 1.1 s after Continue, when the pause screen is gone, timeScale is back to
        // 1 and the music plays.
        Frames.RunFor(1.1f);
        Assert.False(pause.gameObject.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Assert.True(music.isPlaying);

        pause.Show();
        // Reset spends a key as a replay does, leaving 4, and reloads the gameplay with timeScale
        // back at 1.
        pause.ResetSong();
        Assert.Equal(4, PlayLifePref.FullKey);
        Assert.True(World.RunUntil(() => GameplayController.i != gameplay, 2));
        Assert.Equal(1, Time.timeScale);

        // The pause screen is found again because the reload replaced the scene's root objects.
        pause = Object.FindObjectOfType<Canvas>().GetComponentsInChildren<PauseUIController>(true).Single();
        pause.Show();
        pause.SelectSong();
        // SelectSong loads the scene named Select Song.
        Assert.True(World.RunUntil(() => SceneManager.GetActiveScene().name == "Select Song", 2));
    }

    [Fact]
    public void CoinsNeverGoBelowZeroAndReadBackThroughTheirEncoding()
    {
        var gameplay = World.Gameplay();
        var view = Object.FindObjectOfType<CoinViewController>();
        // Adding -5 to zero coins gives 0, not -5.
        CoinPref.addCoin(-5);
        Assert.Equal(0, CoinPref.getCoin());
        CoinPref.addCoin(150);
        // The balance is stored under the key abcd in encoded form, and EncryptString.Decrypt
        // gives back the plain number.
        Assert.NotEqual("150", PlayerPrefs.GetString("abcd"));
        Assert.Equal("150", EncryptString.Decrypt(PlayerPrefs.GetString("abcd")));
        Assert.Equal(150, CoinPref.getCoin());
        // UpdateUIAll(0, 0.6f) starts the coin label update, and one second of frames lets the
        // view show 150.
        CoinViewController.UpdateUIAll(0, 0.6f);
        Frames.RunFor(1);
        Assert.Equal("150", view.text.text);
    }
}
