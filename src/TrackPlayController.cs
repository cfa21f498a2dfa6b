using System;
using UnityEngine;

/// <summary>
/// Plays a track: starts the balls, turns the player's presses into taps and jumps, steps by itself
/// before StartPlay, and fails the track when the orbit passes the next tile untapped.
/// </summary>
public class TrackPlayController : MonoBehaviour
{
    public static TrackPlayController i;

    public TrackController Track;
    public TrackMusicPlayer TrackMusicPlayer;
    public FireAndIceController FireAndIce;
    public CameraFollower cameraFollower;

    public Action OnTrackInitialized = () => { };
    public Action OnStarted = () => { };
    public Action OnFail = () => { };
    public Action OnComplete = () => { };
    public Action<int> OnMissTap = (int MissTap) => { };
    public Action<ScoreCountController.ScoreType> OnAddScore = (ScoreCountController.ScoreType ScoreType) => { };

    [NonSerialized] public int MissTap;

    private bool Playing;
    private bool Holding;
    private bool Ended;
    private TrackStartAudioPlayController StartAudioPlayer;

    public void Init(int seek)
    {
        i = this;
        Track.Init(seek);
        FireAndIce.Tile = Track.Tiles[seek];
        FireAndIce.Init();
        // Each tile is stepped on when the one before it has lasted its TileDuration, the first
        // after the count-in that Init set up.
        float FootprintTime = Mathf.Abs(FireAndIce.RotateAngle / FireAndIce.TorqueSpeed);
        for (int t = seek + 1; t < Track.Tiles.Length; t++)
        {
            Track.Tiles[t].FootprintTime = FootprintTime;
            FootprintTime += Track.Tiles[t].TileDuration;
        }
        FireAndIce.onFinishTrack.AddListener(() =>
        {
            Ended = true;
            OnComplete();
        });
        OnTrackInitialized();
    }

    public void BeginPlay()
    {
        Track.TrackBeginTime = Time.time;
        FireAndIce.Flipable = true;
        FireAndIce.StartRotate();
        if (Track.StartAudio.Clip != null)
        {
            StartAudioPlayer = gameObject.AddComponent<TrackStartAudioPlayController>();
            StartAudioPlayer.main = this;
            StartAudioPlayer.Init();
            StartAudioPlayer.Play();
        }
        OnStarted();
    }

    /// <summary>From here on the taps are the player's and the music plays.</summary>
    public void StartPlay(float delay)
    {
        Playing = true;
        TrackMusicPlayer.Play(delay);
    }

    void Update()
    {
        var NextTile = FireAndIce.Tile.getTile(1);
        if (Ended || NextTile == null || !FireAndIce.Flipable)
        {
            return;
        }
        // Positive once the orbit has passed the next tile, whatever the turning direction.
        float PassedAngle = FireAndIce.RotateAngle * FuncMath.laydau(FireAndIce.TorqueSpeed);
        if (!Playing && PassedAngle >= 0)
        {
            Flip();
        }
        else if (Playing && PassedAngle > NextTile.ContactAngleRange)
        {
            Ended = true;
            FireAndIce.enabled = false;
            if (StartAudioPlayer)
            {
                StartAudioPlayer.Stop();
            }
            OnFail();
        }
    }

    public void FlipFireAndIceDown()
    {
        if (!Playing || Ended)
        {
            return;
        }
        Holding = true;
        var NextTile = FireAndIce.Tile.getTile(1);
        if (NextTile != null && NextTile.Jump > 0)
        {
            return;
        }
        if (!Flip())
        {
            MissTap++;
            OnMissTap(MissTap);
        }
    }

    /// <summary>Ends the hold; a release within range of a jump tile steps onto it.</summary>
    public bool FlipFireAndIceUp()
    {
        bool WasHolding = Holding;
        Holding = false;
        var NextTile = FireAndIce.Tile.getTile(1);
        if (!WasHolding || Ended || NextTile == null || NextTile.Jump <= 0)
        {
            return false;
        }
        return Flip();
    }

    /// <summary>Makes the jump while a press is held.</summary>
    public void CheckJump()
    {
        if (Holding && Playing && !Ended)
        {
            Flip();
        }
    }

    public void AddScore(ScoreCountController.ScoreType type)
    {
        OnAddScore(type);
    }

    private bool Flip()
    {
        bool IsPerfect = false;
        if (!FireAndIce.Flip(ref IsPerfect))
        {
            return false;
        }
        var Tile = FireAndIce.Tile;
        MissTap = 0;
        Tile.Event.OnFootPrint.Invoke();
        FireAndIce.Clap();
        if (cameraFollower)
        {
            cameraFollower.target = FireAndIce.IceCenter ? FireAndIce.Ice.transform : FireAndIce.Fire.transform;
        }
        if (StartAudioPlayer && Tile.Index == Track.Seek + 1)
        {
            StartAudioPlayer.Stop();
        }
        return true;
    }
}
