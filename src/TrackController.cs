using System;
using UnityEngine;

/// <summary>
/// A track: its child tiles in order, laid out and timed by Init.
/// </summary>
public class TrackController : MonoBehaviour
{
    [Serializable]
    public class TrackStartAudio
    {
        public AudioClip Clip;

        /// <summary>Plays the clip once through source after delay, on the owner's coroutine.</summary>
        public void PlayNote(MonoBehaviour owner, AudioSource source, float delay)
        {
            owner.StartCoroutine(FuncGO.delayCoroutine(() => source.PlayOneShot(Clip), delay));
        }
    }

    public float BeatDuration = 0.5f;
    public float TileSize = 1;
    public int ImmortalStart;
    public bool Clockwise;
    public TrackStartAudio StartAudio = new TrackStartAudio();

    [NonSerialized] public TileController[] Tiles;
    [NonSerialized] public float TorqueSpeed;
    [NonSerialized] public float CycleDuration;
    [NonSerialized] public float TrackBeginTime;
    [NonSerialized] public int Seek;

    /// <summary>One score value per step, so an all-Perfect run reaches 1,000,000.</summary>
    public int ScoreParameterCount
    {
        get { return Tiles.Length - 1; }
    }

    public void Init(int seek)
    {
        Seek = seek;
        Tiles = GetComponentsInChildren<TileController>(true);
        // Half a turn a beat; clockwise turns are negative.
        TorqueSpeed = (Clockwise ? -180 : 180) / BeatDuration;
        CycleDuration = 360 / Mathf.Abs(TorqueSpeed);
        for (int i = 0; i < Tiles.Length; i++)
        {
            var tile = Tiles[i];
            tile.Index = i;
            tile.Track = this;
            tile.TorqueSpeed = TorqueSpeed * tile.SpeedScale;
            tile.HalfCycleDuration = 180 / Mathf.Abs(tile.TorqueSpeed);
            tile.PreSubbeatTransform.Duration = tile.PreSubbeat * BeatDuration;
            if (i > 0)
            {
                var previous = Tiles[i - 1];
                tile.TileTrackDirection = previous.TileTrackDirection - FuncMath.laydau(TorqueSpeed) * tile.TileDirection;
                tile.transform.localPosition = previous.transform.localPosition + Quaternion.Euler(0, 0, tile.TileTrackDirection) * new Vector3(TileSize * (tile.Jump + 1), 0, 0);
            }
        }
        foreach (var tile in Tiles)
        {
            var next = tile.getTile(1);
            float degrees = 180 - (next != null ? next.TileDirection : 0) + 360 * tile.FreeRotate;
            tile.TileDuration = degrees / Mathf.Abs(tile.TorqueSpeed) + tile.PreSubbeatTransform.Duration;
        }
    }
}
