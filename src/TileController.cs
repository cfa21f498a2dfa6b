/*
 * Holds one tile's editor settings and the layout and timing fields that TrackController.Init
 * fills in; getTile reaches neighbours through the shared Track.Tiles array by Index.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class TileController : MonoBehaviour
{
    public enum FootprintArmorial
    {
        None,
        Perfect
    }

    [Serializable]
    public class TileEvent
    {
        public UnityEvent OnFootPrint = new UnityEvent();
    }

    [Serializable]
    public class SubbeatTransform
    {
        public float Duration;
    }

    // Turn from the previous tile's direction, in degrees: 0 straight, 90 a sharp turn.
    public float TileDirection;
    /// <summary>
    /// Adds that many tile sizes to the gap before this tile; such a tile is stepped on by release
    /// or hold, not press.
    /// </summary>
    public int Jump;
    public int FreeRotate;
    public float PreSubbeat;
    public float SpeedScale = 1;
    public bool isShowGuideStep;
    /// <summary>
    /// While playing, the track fails once the orbit has passed this tile by more than this many
    /// degrees.
    /// </summary>
    public float ContactAngleRange = 60;
    public float ContactGreatAngle = 40;
    public float ContactPerfectAngle = 20;
    public TileEvent Event = new TileEvent();

    [NonSerialized] public int Index;
    [NonSerialized] public TrackController Track;
    [NonSerialized] public float TileTrackDirection;
    [NonSerialized] public float TorqueSpeed;
    [NonSerialized] public float HalfCycleDuration;
    [NonSerialized] public float TileDuration;
    [NonSerialized] public float FootprintTime;
    [NonSerialized] public SubbeatTransform PreSubbeatTransform = new SubbeatTransform();
    [NonSerialized] public FootprintArmorial footprintArmorial;

    /// <summary>The tile offset tiles along, or null past either end.</summary>
    public TileController getTile(int offset)
    {
        int index = Index + offset;
        // Example: Index 0 with offset -1 gives -1, so null; on a 10-tile track, Index 9 with
        // offset 1 gives 10, also null.
        return index >= 0 && index < Track.Tiles.Length ? Track.Tiles[index] : null;
    }

    public void TileEnd()
    {
        gameObject.SetActive(false);
    }
}
