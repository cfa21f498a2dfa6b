/*
 * Checks the tutorial scene: playing every lesson, restarting a lesson after a fail or after too
 * many miss taps, the hold guide on jump tiles, and the back button. Load asks SceneManager for
 * the Tutorial scene and runs one frame, because the load happens on the next frame, then takes
 * TutorialSceneController.i. Taps go through the tutorial's own flip methods. A restarted lesson
 * is recognised by a change in TrackPlayController.i.
 */
using System.Linq;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;

public class TutorialTests
{
    public TutorialTests() => World.Reset();

    static TutorialSceneController Load()
    {
        SceneManager.LoadScene("Tutorial");
        Frames.Run();
        return TutorialSceneController.i;
    }

    static void TapOnTime(TutorialSceneController tutorial, ref int tapped)
    {
        // Taps on time with the tutorial's flip methods, carrying tapped across frames as PlayTo
        // does in TrackTests.
        Program.Tap(TrackPlayController.i, 0, tutorial.FlipFireAndIceDown, tutorial.FlipFireAndIceUp, ref tapped);
    }

    [Fact]
    public void EveryLessonPlayedOnTimeShowsTheCongratulationWhoseButtonLoadsSelectSong()
    {
        // LastScreen is set to Setting, yet the run must end in Select Song, the scene that the
        // congratulation button loads.
        TutorialSceneController.LastScreen = "Setting";
        int events = FirebaseAnalytics.Events.Count;
        Program.Tutorial(0);
        Assert.Equal("Select Song", SceneManager.GetActiveScene().name);
        // One event per lesson, 0 to 2, in order.
        Assert.Equal(new[] { "tutorial_played0", "tutorial_played1", "tutorial_played2" }, FirebaseAnalytics.Events.Skip(events));
    }

    [Fact]
    public void AFailRestartsTheSameLessonAfterTheResetDelay()
    {
        var tutorial = Load();
        var lesson = TrackPlayController.i;
        // With no taps the lesson fails on its third tile, index 2.
        Assert.True(World.RunUntil(() => lesson.FireAndIce.FailAnimation.enabled, 5));
        Assert.Equal(3, lesson.FireAndIce.Tile.Index + 1);
        // The same lesson stays until LessonResetDelay, and a new one has replaced it within 0.1 s
        // after that; the logged event shows lesson 0 again.
        Frames.RunFor(tutorial.LessonResetDelay - 0.1f);
        Assert.Same(lesson, TrackPlayController.i);
        Frames.RunFor(0.2f);
        Assert.NotSame(lesson, TrackPlayController.i);
        Assert.Equal("tutorial_played0", FirebaseAnalytics.Events.Last());
    }

    [Fact]
    public void FourMissTapsAfterTheCountRestartTheLessonAndFewerDoNot()
    {
        var tutorial = Load();
        var lesson = TrackPlayController.i;
        // The misses below come on tile 2 after the start count has completed.
        Assert.True(World.RunUntil(() => lesson.FireAndIce.Tile.Index == 2, 5));
        Assert.True(lesson.FireAndIce.StartCountController.StartCountComplete);
        void Miss()
        {
            tutorial.FlipFireAndIceDown();
            tutorial.FlipFireAndIceUp();
        }
        Miss();
        Miss();
        Miss();
        // Three misses leave the overload view hidden. A step on tile 3 then resets the count, and
        // four further misses show it.
        Assert.Equal(3, lesson.MissTap);
        Assert.False(tutorial.OverLoadView.gameObject.activeSelf);
        int tapped = -1;
        Assert.True(World.RunUntil(() =>
        {
            TapOnTime(tutorial, ref tapped);
            return lesson.FireAndIce.Tile.Index == 3;
        }, 2));
        Miss();
        Miss();
        Miss();
        Miss();
        Assert.True(tutorial.OverLoadView.gameObject.activeSelf);
        // After the reset delay a new lesson 0 has replaced the old one.
        Frames.RunFor(tutorial.LessonResetDelay + 0.1f);
        Assert.NotSame(lesson, TrackPlayController.i);
        Assert.Equal("tutorial_played0", FirebaseAnalytics.Events.Last());
    }

    [Fact]
    public void AJumpTilePausesWithHoldAndAPressResumesAndMakesTheJump()
    {
        var tutorial = Load();
        tutorial.PlayLesson(2);
        var lesson = TrackPlayController.i;
        int tapped = -1;
        Assert.True(World.RunUntil(() =>
        {
            if (lesson.FireAndIce.Tile.Index < 2) TapOnTime(tutorial, ref tapped);
            // Taps are made only up to tile 2, so the lesson runs on to the jump tile and pauses
            // there.
            return tutorial.Pausing;
        }, 10));
        Assert.Equal("HOLD", tutorial.HoldGuide.text.text);
        // The pause sets timeScale to 0 and shows HOLD while the ball is on tile 2.
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(4, lesson.FireAndIce.Tile.Index + 2);

        // A press restores timeScale, hides the guide and moves the ball to tile 3.
        tutorial.FlipFireAndIceDown();
        Assert.Equal(1, Time.timeScale);
        Assert.False(tutorial.HoldGuide.anim.GetBool("show"));
        Assert.Equal(3, lesson.FireAndIce.Tile.Index);
        // Letting go before the jump shows HOLD again; the next press makes it and the lesson completes.
        Frames.RunFor(0.2f);
        tutorial.FlipFireAndIceUp();
        Assert.True(tutorial.Pausing);
        Assert.True(tutorial.HoldGuide.anim.GetBool("show"));
        tutorial.FlipFireAndIceDown();
        Assert.True(World.RunUntil(() => lesson.FireAndIce.Tile.Index == 4, 2));
        tutorial.FlipFireAndIceUp();
        Assert.True(World.RunUntil(() =>
        {
            TapOnTime(tutorial, ref tapped);
            return tutorial.CongratulationView.gameObject.activeSelf;
        }, 5));
    }

    [Fact]
    public void BackButtonGoesToTheScreenNamedByLastScreenOnlyOnce()
    {
        int loads = 0;
        // Counts sceneLoaded calls after the tutorial has loaded, to show that two presses load
        // only once.
        UnityAction<Scene, LoadSceneMode> count = (scene, mode) => loads++;
        SceneManager.sceneLoaded += count;
        TutorialSceneController.LastScreen = "Setting";
        var tutorial = Load();
        loads = 0;
        // Pressed while the hold guide has paused the lesson.
        tutorial.Pause();
        // Two presses give one load, and timeScale is back to 1 although the lesson was paused.
        tutorial.BackButton();
        tutorial.BackButton();
        Assert.True(World.RunUntil(() => SceneManager.GetActiveScene().name == "Setting", 3));
        Frames.RunFor(1);
        Assert.Equal(1, loads);
        Assert.Equal(1, Time.timeScale);

        TutorialSceneController.LastScreen = "Credits";
        // Back goes to whatever LastScreen names, here Credits, within one frame.
        tutorial = Load();
        tutorial.BackButton();
        Frames.Run();
        Assert.Equal("Credits", SceneManager.GetActiveScene().name);
        // Removed because sceneLoaded is static and would keep counting in later tests.
        SceneManager.sceneLoaded -= count;
    }
}
