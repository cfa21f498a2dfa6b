/*
 * Drives a headless play of the game from the command line: it reads a mode and a tap offset,
 * clears saved preferences, then boots the scenes and steps frames while pressing for a player.
 * Gameplay and Tutorial each call Scenes.Boot before loading their scene and advance with
 * Frames.Run each loop. Each passes Tap the current track, down and up callbacks, and a shared
 * tapped index, so a tile is pressed at most once. Results are read back from the scene's UI
 * objects and printed.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays a scene as Unity would, tapping like a player: `gameplay [offset-ms]` or `tutorial [offset-ms]`.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string mode = args.Length > 0 ? args[0] : "gameplay";
        // The offset argument is in milliseconds, parsed culture-independently and divided by
        // 1000; "25" becomes 0.025, so each tap lands 25 ms after the tile's footprint time, and a
        // negative value taps early.
        float offset = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) / 1000 : 0;
        // Each run plays as a new player.
        PlayerPrefs.DeleteAll();
        // Any mode other than "tutorial", including an unknown word, plays gameplay.
        if (mode == "tutorial") Tutorial(offset);
        else Gameplay(offset);
        return 0;
    }

    /// <summary>Taps the next tile at its footprint time plus offset; holds from just before a jump
    /// until it is made.</summary>
    public static void Tap(TrackPlayController track, float offset, Action down, Action up, ref int tapped)
    {
        var next = track.FireAndIce.Tile.getTile(1);
        // getTile(1) is the tile after the current one; nothing is pressed when there is none,
        // when the balls can't flip yet, or when that tile's index is already in tapped.
        if (next == null || !track.FireAndIce.Flipable || next.Index == tapped) return;
        // Elapsed time is measured from the track's begin time, the same base as the tile's
        // footprint time.
        float time = Time.time - track.Track.TrackBeginTime;
        // A jump tile is pressed 0.1 s early and left down, with no release here; with footprint
        // 2.0 s and offset 0 the press comes at 1.9 s.
        if (next.Jump > 0 && time >= next.FootprintTime - 0.1f + offset)
        {
            // Recording the index before pressing makes later frames return at the check above
            // until the next tile comes up.
            tapped = next.Index;
            down();
        }
        else if (next.Jump == 0 && time >= next.FootprintTime + offset)
        {
            // An ordinary tile gets a whole tap, down and then up in the same frame, once its
            // footprint time plus offset is reached.
            tapped = next.Index;
            down();
            up();
        }
    }

    /// <summary>
    /// Joins each digit Text in array order, so the seven digits read as one number string.
    /// </summary>
    public static string Digits(ScoreCountController score) => string.Concat(score.text.Select(t => t.text));

    static void Gameplay(float offset)
    {
        Scenes.Boot();
        // The first song of the first album is played.
        GameplayController.playingInfo = new GameplayController.PlayingInfo { Song = SongList.danceTree.Albums[0].Songs[0] };
        SceneManager.LoadScene("Gameplay");
        // One frame lets the loaded scene build and wake, so GameplayController.i is set before it
        // is read.
        Frames.Run();
        var gameplay = GameplayController.i;
        var track = gameplay.Track;
        Console.WriteLine($"Gameplay: {GameplayController.playingInfo.Song.SongName}, {track.Track.Tiles.Length} tiles, offset {offset * 1000:0} ms");
        // Logs each scored tile, 1-based, with the score digits as shown at that moment.
        track.OnAddScore += type => Console.WriteLine($"  tile {track.FireAndIce.Tile.Index + 1,2}: {type,-7} score {Digits(gameplay.ScoreCount)}");
        int tapped = -1;
        // Stops after 3600 frames or as soon as a fail or completion sets _DoneGame.
        for (int frame = 0; frame < 60 * 60 && !gameplay._DoneGame; frame++)
        {
            Frames.Run();
            Tap(track, offset, track.FlipFireAndIceDown, () => track.FlipFireAndIceUp(), ref tapped);
        }
        // The extra half second lets the fail or results UI come up before its active state is
        // checked.
        Frames.RunFor(0.5f);
        if (gameplay.SaveMe.gameObject.activeSelf)
        {
            Console.WriteLine("Failed at tile " + track.FireAndIce.Tile.Index + ": the continue offer shows; pressing No");
            gameplay.SaveMe.No();
            Frames.RunFor(1);
        }
        if (gameplay.GameCompleteUI.gameObject.activeSelf)
        {
            var screen = gameplay.GameCompleteUI;
            // ScoreCount starts the results count; 1.5 s of frames pass before the texts are read.
            screen.ScoreCount();
            Frames.RunFor(1.5f);
            Console.WriteLine($"Complete: score {screen.ScoreText.text}, rank {screen.RankText.text}, perfect {screen.PerfectText.text}, combo {screen.ComboText.text}, great {screen.GreatText.text}, bad {screen.BadText.text}");
            Console.WriteLine($"  diamonds {screen.DiamondText.text.Trim()} ({screen.RewardDiamondText.text}), {screen.EXPText.text}, diamond fill {screen.imgDiamond.fillAmount:0.00}");
        }
        if (gameplay.GameOverUI.gameObject.activeSelf)
        {
            var screen = gameplay.GameOverUI;
            screen.ScoreCount();
            Frames.RunFor(1);
            Console.WriteLine($"Game over: score {screen.ScoreText.text}, {screen.EXPText.text}");
        }
    }

    public static void Tutorial(float offset)
    {
        Scenes.Boot();
        SceneManager.LoadScene("Tutorial");
        Frames.Run();
        var tutorial = TutorialSceneController.i;
        TrackPlayController lesson = null;
        int tapped = -1;
        string played = null;
        bool holding = false, pressedPlay = false;
        // Runs at most 7200 frames and stops as soon as another scene is active, which is how
        // leaving the tutorial ends the run.
        for (int frame = 0; frame < 60 * 120 && SceneManager.GetActiveScene().name == "Tutorial"; frame++)
        {
            Frames.Run();
            // A different TrackPlayController instance marks a new or restarted lesson, so tapped
            // is reset and that lesson's first tile can be pressed.
            if (TrackPlayController.i != lesson)
            {
                lesson = TrackPlayController.i;
                tapped = -1;
                // The lesson name is the last analytics event with "tutorial_played" removed; the
                // same name twice in a row means the lesson restarted.
                string now = Firebase.Analytics.FirebaseAnalytics.Events.Last().Replace("tutorial_played", "");
                Console.WriteLine("Lesson " + now + (now == played ? " (restart)" : ""));
                played = now;
            }
            // While the tutorial pauses on a guide, its text decides the input: "HOLD" presses and
            // stays down, anything else taps. tapped is set to the next tile's index so Tap won't
            // press that tile again.
            if (tutorial.Pausing)
            {
                Console.WriteLine("  guide " + tutorial.HoldGuide.text.text + " at tile " + (lesson.FireAndIce.Tile.Index + 1));
                holding = tutorial.HoldGuide.text.text == "HOLD";
                tapped = lesson.FireAndIce.Tile.Index + 1;
                tutorial.FlipFireAndIceDown();
                if (!holding) tutorial.FlipFireAndIceUp();
            }
            else if (holding && lesson.FireAndIce.Tile.Jump > 0)
            {
                // The hold ends once the current tile is the jump tile, that is, once the jump has
                // been made.
                holding = false;
                tutorial.FlipFireAndIceUp();
            }
            else if (!holding)
            {
                // Tap runs only when nothing is held, so a held press isn't released by a tap.
                Tap(lesson, offset, tutorial.FlipFireAndIceDown, tutorial.FlipFireAndIceUp, ref tapped);
            }
            // On a miss, shown by the overload view or the enabled fail animation, the reset delay
            // is run out so the next loop sees the restarted lesson.
            if (tutorial.OverLoadView.gameObject.activeSelf || lesson.FireAndIce.FailAnimation.enabled)
            {
                Console.WriteLine("  missed: the lesson restarts");
                Frames.RunFor(tutorial.LessonResetDelay);
            }
            if (tutorial.CongratulationView.gameObject.activeSelf && !pressedPlay)
            {
                // pressedPlay keeps the button from being pressed again on later frames while the
                // view stays up.
                pressedPlay = true;
                Console.WriteLine("Congratulation shows; pressing its play button");
                tutorial.CongratulationView.GetPlayButton();
            }
        }
        Console.WriteLine("Scene loaded: " + SceneManager.GetActiveScene().name);
    }
}
