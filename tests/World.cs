using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The engine's state is static: each test starts from an empty scene, fresh prefs and running time,
/// with the example's host booted (services kept across scenes, prefabs registered).
/// </summary>
public static class World
{
    public static void Reset()
    {
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "beattiles-tests-prefs.json");
        Scenes.Boot();
        SceneManager.LoadScene("Empty");
        Frames.RunFor(1);
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1;
        ScoreCountController.InitScoresValue = null;
        GameplayController.GameplayCount = 0;
        SelectSongController.AlbumID = 0;
    }

    public static DanceTree.Song FreeSong => SongList.danceTree.Albums[0].Songs[0];
    public static DanceTree.Song PricedSong => SongList.danceTree.Albums[0].Songs[1];

    /// <summary>Loads the Gameplay scene for the song and runs its first frame.</summary>
    public static GameplayController Gameplay(DanceTree.Song song = null, bool trial = false)
    {
        GameplayController.playingInfo = new GameplayController.PlayingInfo { Song = song ?? FreeSong, Trial = trial };
        SceneManager.LoadScene("Gameplay");
        Frames.Run();
        return GameplayController.i;
    }

    /// <summary>Runs frames until the play ends, tapping each tile before stopAt at its time plus
    /// offset, as the example does.</summary>
    public static void Play(GameplayController gameplay, float offset = 0, int stopAt = int.MaxValue)
    {
        var track = gameplay.Track;
        int tapped = -1;
        for (int frame = 0; frame < 60 * 60 && !gameplay._DoneGame; frame++)
        {
            Frames.Run();
            if (track.FireAndIce.Tile.Index + 1 < stopAt)
            {
                Program.Tap(track, offset, track.FlipFireAndIceDown, () => track.FlipFireAndIceUp(), ref tapped);
            }
        }
    }

    /// <summary>Runs frames until the condition holds, at most the given seconds.</summary>
    public static bool RunUntil(System.Func<bool> condition, float seconds = 30)
    {
        for (float t = 0; t < seconds && !condition(); t += 1f / 60)
        {
            Frames.Run();
        }
        return condition();
    }
}
