/*
 * Checks how steps on the track are judged and what happens at the end of a play: an all-Perfect
 * completion, failing, timing grades, miss taps, jump and freeze tiles, and the saved calibration
 * placing the count-in notes. Plays are driven by World.Play, or by PlayTo, which taps on time
 * through Program.Tap. Judged collects the grade reported for each step.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;
using ScoreType = ScoreCountController.ScoreType;

public class TrackTests
{
    public TrackTests() => World.Reset();

    /// <summary>
    /// Subscribes before play, so every grade from the first step on is added to the list in order.
    /// </summary>
    static List<ScoreType> Judged(GameplayController gameplay)
    {
        var judged = new List<ScoreType>();
        gameplay.Track.OnAddScore += judged.Add;
        return judged;
    }

    [Fact]
    public void OnTimeTapsScoreAllPerfectAndCompleteTheTrack_NoTapFailsIt()
    {
        // With the Clap pref at 0, the orbit's audio sources must play no one-shot sound during
        // the clear.
        PlayerPrefs.SetInt("Clap", 0);
        var gameplay = World.Gameplay();
        var judged = Judged(gameplay);
        bool completed = false;
        gameplay.Track.OnComplete += () => completed = true;
        World.Play(gameplay);
        Assert.True(completed);
        // A clear of this track is 12 steps, each graded Perfect, for 1000000 points.
        Assert.Equal(Enumerable.Repeat(ScoreType.Perfect, 12), judged);
        Assert.Equal("1000000", Program.Digits(gameplay.ScoreCount));
        Assert.Empty(gameplay.Track.FireAndIce.GetComponentsInChildren<AudioSource>(true).SelectMany(source => source.OneShots));

        gameplay = World.Gameplay();
        bool failed = false;
        gameplay.Track.OnFail += () => failed = true;
        World.Play(gameplay, stopAt: 0);
        Assert.True(failed);
        // With stopAt 0 the first tile is never tapped, so the play fails on tile 0 and the
        // continue offer opens.
        Assert.Equal(0, gameplay.Track.FireAndIce.Tile.Index);
        Assert.True(gameplay.SaveMe.gameObject.activeSelf);
        // The fail stops the music and the start notes.
        Assert.True(gameplay.Track.FireAndIce.FailAnimation.enabled);
        var music = gameplay.Track.TrackMusicPlayer.BackgroundAudioSource;
        Frames.RunFor(1);
        // The one-shot count is taken after a second, so sounds at the fail are already counted;
        // the next second must add none, and the music must have stopped.
        int sounds = music.OneShots.Count;
        Frames.RunFor(1);
        Assert.False(music.isPlaying);
        Assert.Equal(sounds, music.OneShots.Count);
    }

    [Theory]
    [InlineData(60, ScoreType.Great)]
    [InlineData(-130, ScoreType.Normal)]
    public void TapsAreJudgedByTheirAngleToTheTile(int offsetMs, ScoreType expected)
    {
        // A tap 60 ms late grades Great and a tap 130 ms early grades Normal; only the first
        // step's grade, judged[0], is checked.
        var gameplay = World.Gameplay();
        var judged = Judged(gameplay);
        World.Play(gameplay, offsetMs / 1000f, stopAt: 2);
        Assert.Equal(expected, judged[0]);
    }

    [Fact]
    public void AMissTapIsCountedUntilTheNextStep()
    {
        var gameplay = World.Gameplay();
        var misses = new List<int>();
        gameplay.Track.OnMissTap += misses.Add;
        // Presses half a second in, before any step, count as miss taps. Each press reports the
        // running count, 1 then 2, and the release in between reports nothing.
        Frames.RunFor(0.5f);
        gameplay.Track.FlipFireAndIceDown();
        gameplay.Track.FlipFireAndIceUp();
        gameplay.Track.FlipFireAndIceDown();
        Assert.Equal(new[] { 1, 2 }, misses);
        World.Play(gameplay, stopAt: 2);
        // Stepping a tile resets the miss count to 0.
        Assert.Equal(0, gameplay.Track.MissTap);
    }

    /// <summary>Taps on time until the given tile is stepped on.</summary>
    static void PlayTo(TrackPlayController track, int tile)
    {
        // tapped starts at -1 and is passed by ref, so Program.Tap keeps its progress across the
        // frames of RunUntil.
        int tapped = -1;
        Assert.True(World.RunUntil(() =>
        {
            Program.Tap(track, 0, track.FlipFireAndIceDown, () => track.FlipFireAndIceUp(), ref tapped);
            return track.FireAndIce.Tile.Index == tile;
        }));
    }

    [Fact]
    public void AJumpIsMadeByHoldingAndFailsWithoutAPress()
    {
        var gameplay = World.Gameplay();
        // With stopAt 6 the jump to tile 6 is never pressed, so the play stays on tile 5 and
        // fails.
        World.Play(gameplay, stopAt: 6);
        Assert.Equal(5, gameplay.Track.FireAndIce.Tile.Index);
        Assert.True(gameplay.SaveMe.gameObject.activeSelf);

        var track = World.Gameplay().Track;
        PlayTo(track, 5);
        // From tile 5 a press is held without a release and counts as no miss. The jump lands on
        // tile 6 with a Perfect mark, and the later release returns false.
        track.FlipFireAndIceDown();
        Assert.Equal(0, track.MissTap);
        Assert.True(World.RunUntil(() => track.FireAndIce.Tile.Index == 6, 2));
        Assert.Equal(TileController.FootprintArmorial.Perfect, track.FireAndIce.Tile.footprintArmorial);
        Assert.False(track.FlipFireAndIceUp());
    }

    [Fact]
    public void AFreezeTileHoldsTheOrbitForItsBeats()
    {
        var track = World.Gameplay().Track;
        PlayTo(track, 8);
        var fireAndIce = track.FireAndIce;
        // The moving ball is the one that is not at the center, so Fire is chosen when Ice is the
        // center.
        var ball = fireAndIce.IceCenter ? fireAndIce.Fire.transform : fireAndIce.Ice.transform;
        var held = ball.position;
        // On tile 8 the moving ball stays still through 0.45 s and has moved by 0.55 s, so the
        // hold ends between the two.
        Frames.RunFor(0.45f);
        Assert.Equal(held, ball.position);
        Frames.RunFor(0.1f);
        Assert.NotEqual(held, ball.position);
    }

    [Fact]
    public void TheSavedCalibrationIsReadBackAndTheStartNotesUseIt()
    {
        // Setting -1 reads back as 0.
        CalibratePref.Calibrate = -1;
        Assert.Equal(0f, CalibratePref.Calibrate);
        CalibratePref.Calibrate = 0.12345f;
        // A new run of the game's code reads the saved value back.
        var newRun = new AssemblyLoadContext("new run", true).LoadFromAssemblyPath(typeof(CalibratePref).Assembly.Location);
        Assert.Equal(0.123f, newRun.GetType("CalibratePref").GetProperty("Calibrate").GetValue(null));

        var gameplay = World.Gameplay();
        var track = gameplay.Track;
        var source = track.TrackMusicPlayer.BackgroundAudioSource;
        var notes = new List<float>();
        int tapped = -1;
        World.RunUntil(() =>
        {
            // Each new one-shot on the music source records its time counted from TrackBeginTime.
            if (source.OneShots.Count > notes.Count) notes.Add(Time.time - track.Track.TrackBeginTime);
            Program.Tap(track, 0, track.FlipFireAndIceDown, () => track.FlipFireAndIceUp(), ref tapped);
            return track.FireAndIce.Tile.Index > 0;
        }, 4);
        Frames.RunFor(2);
        // Four start notes: note i + 1 must land at 0.5 × (i + 1) s minus the 0.123 s calibration,
        // within 30 ms, so the first is near 0.377 s and the fourth near 1.877 s.
        Assert.Equal(4, source.OneShots.Count(clip => clip == track.Track.StartAudio.Clip));
        for (int i = 0; i < notes.Count; i++) Assert.InRange(notes[i], 0.5f * (i + 1) - 0.123f - 0.03f, 0.5f * (i + 1) - 0.123f + 0.03f);
    }
}
