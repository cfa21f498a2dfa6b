/*
 * Moves two bodies along a tile track. One of the Fire and Ice transforms stays fixed as the
 * pivot, and Update swings the other around it at TorqueSpeed degrees per second, TorqueRadius
 * away, adding each step to RotateAngle. Init places the pair on the current Tile and must run
 * before StartRotate, which switches on the per-frame motion. A tap calls Flip, which accepts it
 * only while RotateAngle lies in the next tile's contact window. On a hit, Flip grades it, snaps
 * the orbiting body onto that tile as the new pivot, recomputes RotateAngle through CalculateAngle
 * and schedules radius tweens through SetRotateRadius. The fields Tile, IceCenter, FreezeTime and
 * TorqueRadius carry state between these steps.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FireAndIceController : MonoBehaviour
{
    /// <summary>
    /// Selects the fixed pivot: true keeps Ice still and orbits Fire, false the reverse. Every
    /// accepted tap toggles it through the private Flip.
    /// </summary>
    [System.NonSerialized]
    public bool IceCenter = true;

    public AudioClip ClapSound;
    public int CountFrom;
    [System.NonSerialized]
    public float CountPeriod;
    public FireController Fire;

    public IceController Ice;

    [System.NonSerialized]
    public TileController Tile;

    /// <summary>
    /// Orbit speed in degrees per second. Its sign sets the turn direction and also picks which
    /// formula CalculateAngle uses.
    /// </summary>
    [System.NonSerialized]
    public float TorqueSpeed;

    /// <summary>
    /// Distance from the pivot to the orbiting body in world units. Init sets it from the track
    /// scale and tile size, and radius tweens rewrite it over time.
    /// </summary>
    [System.NonSerialized]
    public float TorqueRadius;

    /// <summary>
    /// Easing curves for radius tweens. The plain curve serves single-stage changes, the _2_ pair
    /// serves two-stage ones, and the _3_ set serves the first, middle and last stages of three or
    /// more.
    /// </summary>
    public AnimationCurve TorqueSwitchCurve;
    public AnimationCurve TorqueSwitchCurve_2_0;
    public AnimationCurve TorqueSwitchCurve_2_1;
    public AnimationCurve TorqueSwitchCurve_3_0;
    public AnimationCurve TorqueSwitchCurve_3_1;
    public AnimationCurve TorqueSwitchCurve_3_2;

    public FireAndIceStartCountController StartCountController;

    public FireAndIceFailAnimation FailAnimation;

    public UnityEvent onFinishTrack = new UnityEvent();
    public System.Action OnBegin = () => {};
    /// <summary>
    /// Degrees still to turn before the next tile's contact point. Each frame adds the signed step,
    /// so with positive speed it climbs from a negative value toward zero. Flip and the jump check
    /// both test windows around zero.
    /// </summary>
    public float RotateAngle;
    public float CountAngle;
    public float CountTime;

    /// <summary>
    /// Gate for both public Flip overloads; while it is false, every tap returns false without
    /// scoring.
    /// </summary>
    [System.NonSerialized]
    public bool Flipable;

    bool Rotating;

    /// <summary>
    /// Seconds of pause left in the orbit, set from a tile's PreSubbeat transform. UpdateTorque
    /// counts it down before moving anything.
    /// </summary>
    [System.NonSerialized]
    public float FreezeTime;

    /// <summary>
    /// Coroutines queued by Init that start only once StartRotate runs.
    /// </summary>
    List<IEnumerator> PrepaireCoroutines = new List<IEnumerator>();
    /// <summary>
    /// Pending stage coroutines of the current radius change, kept so that a newer change can stop
    /// all of them.
    /// </summary>
    List<IEnumerator> RotatesCoroutine = new List<IEnumerator>();

    [System.NonSerialized]
    public bool isClap = true;

    NativeAudioPlayer NativeClapSound;

    /// <summary>
    /// The tween currently writing TorqueRadius. It is destroyed before any new stage starts, so
    /// the previous tween stops changing the radius.
    /// </summary>
    TweenAction RotateRadiusAction;
    AudioSource OneShotAudioSource;

    private void Awake()
    {
        // Clap playback goes through a NativeAudioPlayer component added here with a sound name;
        // PlayClapSound calls it.
        NativeClapSound = gameObject.AddComponent<NativeAudioPlayer>();
        NativeClapSound.SoundName = "clap.wav";
    }
    // Use this for initialization
    void Start() {
    }


    public Image bgCircle;
    public Image progressCircle;
    public TutorialSceneController tutorialSceneController;
    /// <summary>
    /// Set once a tutorial pause fires, so the pause does not repeat on every frame inside the same
    /// angle window. It is cleared when the angle remainder rises above the tolerance.
    /// </summary>
    private bool isGuidePaused;
    public StartCountController startCountController;

    /// <summary>
    /// Places the pair on the current Tile and resets the rotation state, so Tile must be assigned
    /// first. The pivot goes on the tile's position, and the other body sits TorqueRadius away
    /// along the track direction of the tile after it.
    /// </summary>
    public void Init()
    {
        Rotating = false;
        StartCountController.InitStartCountParameter(Tile.Track);
        float TileDirection = Tile.getTile(1).TileTrackDirection;
        TorqueSpeed = Tile.TorqueSpeed;
        // The radius is the tile size times the track's world x scale, so it stays in world units
        // however the track is scaled.
        TorqueRadius = Tile.Track.transform.lossyScale.x * Tile.Track.TileSize;
        // Body scale follows the track's local x scale divided by 0.92, so a track scale of 0.92
        // gives the bodies scale 1.
        float scale = Tile.Track.transform.localScale.x/0.92f;
        transform.localScale = new Vector3(scale, scale, scale);
        if (IceCenter)
        {
            SetCenter(Ice.transform, Tile.transform.position, TileDirection, TorqueRadius);
        }
        else
        {
            SetCenter(Fire.transform, Tile.transform.position, TileDirection, TorqueRadius);
        }

        var tv = Tile.Track.transform.InverseTransformVector((IceCenter ? Fire.transform.position - Ice.transform.position : Ice.transform.position - Fire.transform.position));

        CalculateAngle(Tile, tv);

        // The starting RotateAngle counts half turns before the first contact: two when
        // ImmortalStart is positive and no Seek is set, otherwise CountFrom. For example,
        // CountFrom 4 gives 180 × 4 = 720, multiplied by FuncMath.laydau of the track speed and
        // negated.
        bool setupTorqueOffset = Tile.Track.ImmortalStart > 0 && !(Tile.Track.Seek > 0);
        RotateAngle = -FuncMath.laydau(Tile.Track.TorqueSpeed) * 180 * (setupTorqueOffset ? 2 : CountFrom);
        // Both counters restart at zero, so the count measures from the start of rotation.
        CountTime = 0;
        CountAngle = 0;

        // Every trail renderer under this object, including those on inactive children, is
        // switched off at setup.
        foreach (var Trail in GetComponentsInChildren<TrailRenderer>(true))
        {
            Trail.enabled = false;
        }
        PrepaireCoroutines.Add(FuncGO.JumpFrame(() => { }, 2));
    }

    /// <summary>
    /// Turns on per-frame orbiting, starts the coroutines Init queued and then empties the queue,
    /// so a second call starts nothing again. OnBegin is raised last.
    /// </summary>
    public void StartRotate()
    {
        Rotating = true;
        foreach (var Coroutine in PrepaireCoroutines)
        {
            StartCoroutine(Coroutine);
        }
        PrepaireCoroutines.Clear();

        OnBegin();
    }

    // Update is called once per frame
    void Update() {
        // Until StartRotate sets Rotating, the bodies stay where Init left them.
        if (!Rotating)
        {
            return;
        }
        if (IceCenter)
        {
            UpdateIceCenter();
        }
        else
        {
            UpdateFireCenter();
        }
    }

    /// <summary>
    /// Moves the pivot to the given point and shifts the orbiting body by the same offset, keeping
    /// the vector between them. The private overload receives the bodies in swapped roles, so
    /// RePosition with scale 1 produces a pure translation, and the orbiting body's trail points
    /// travel with it.
    /// </summary>
    public void SetCenterHeartBeat(Vector2 position)
    {
        if (IceCenter)
        {
            SetCenterHeartBeat(Fire.transform, Ice.transform, position, 1);
        }
        else
        {
            SetCenterHeartBeat(Ice.transform, Fire.transform, position, 1);
        }

    }

    // Update when beat is IceCenter
    void UpdateIceCenter()
    {
        var Center = Ice.transform;
        var RotateTransform = Fire.transform;

        UpdateTorque(TorqueSpeed, TorqueRadius, Center, RotateTransform, Time.deltaTime);
    }

    // Update when beat is FireCenter
    void UpdateFireCenter()
    {
        var Center = Fire.transform;
        var RotateTransform = Ice.transform;
        UpdateTorque(TorqueSpeed, TorqueRadius, Center, RotateTransform, Time.deltaTime);
    }

    /// <summary>
    /// Advances the orbit by TorqueSpeed × deltaTime degrees. It reads the current pivot-to-orbiter
    /// direction, adds the step and re-places the body at TorqueRadius, so a radius changed by a
    /// tween takes effect on the next frame.
    /// </summary>
    void UpdateTorque(float TorqueSpeed, float TorqueRadius, Transform Center, Transform RotateTransform, float deltaTime)
    {
        // While frozen, nothing moves. When the countdown crosses zero, the overshoot is replayed
        // as movement. Example: FreezeTime 0.01 and deltaTime 0.016 leave -0.006, so the recursive
        // call advances 0.006 seconds; it runs because FreezeTime is no longer positive.
        if (FreezeTime > 0)
        {
            FreezeTime -= deltaTime;
            if (FreezeTime <= 0)
            {
                UpdateTorque(TorqueSpeed, TorqueRadius, Center, RotateTransform, -FreezeTime);
                FreezeTime = 0;
                return;
            }
            return;
        }

        float deltaAngle = TorqueSpeed * deltaTime;
        var Vector = RotateTransform.transform.position - Center.transform.position;
        // SignedAngle from the +x axis returns -180 to 180, so newAngle is an absolute direction
        // that can step slightly past that range; Quaternion.Euler accepts it either way.
        var Angle = Vector2.SignedAngle(new Vector2(1, 0), Vector);

        var newAngle = Angle + deltaAngle;
        // RotateAngle and CountAngle accumulate the same signed step; they differ only in the
        // starting values that Init and CalculateAngle give them.
        RotateAngle += deltaAngle;

        CountTime += deltaTime;
        CountAngle += deltaAngle;

        RotateTransform.transform.position = Center.transform.position + Quaternion.Euler(0, 0, newAngle) * new Vector3(TorqueRadius, 0, 0);


        //---jump check
        if (Tile != null)
        {
            if (Tile.getTile(1) != null)
            {
                // Within 5 degrees of contact, and only when the next tile has a nonzero Jump,
                // CheckJump is requested. This happens on every frame spent inside that window.
                if (FuncMath.isBeetween(RotateAngle, -5, 5) && Tile.getTile(1).Jump!= 0)
                {
                    
                    {
                        TrackPlayController.i.CheckJump();
                    }
                }
                
            }
        }

        //----

        #region CHECK BEAT PAUSE FOR GUIDE

        float angleOffsetTolerant = 10;
        // Tutorial pauses apply only when a tutorialSceneController is assigned. C# % keeps the
        // sign of its left operand, so differences are reduced into -360..360 rather than wrapped
        // to the nearest angle. With newAngle 95 and a track direction of 90, the remainder 5 is
        // within the 10-degree tolerance.
        if (Tile.getTile(1) != null && tutorialSceneController != null)
        {
            // Only a positive remainder above the tolerance re-arms the pause; a negative
            // remainder leaves the flag as it is.
            if ((newAngle - Tile.getTile(1).TileTrackDirection) % 360f > angleOffsetTolerant)
            {
                isGuidePaused = false;
            }
            if (!isGuidePaused && System.Math.Abs((newAngle - Tile.getTile(1).TileTrackDirection) % 360f) <= angleOffsetTolerant)
            {
                // Tiles with TileDirection 90 or -90 pause on approach. The early return skips the
                // TileDirection 0 check below and the rest of this frame's work.
                if (Tile.getTile(1).TileDirection == 90 ||
                    Tile.getTile(1).TileDirection == -90)
                {
                    tutorialSceneController.Pause();
                    tutorialSceneController.HoldGuide.ShowTap();
                    tutorialSceneController.startCountController.DisableGo();
                    isGuidePaused = true;
                    return;
                }
            }
            // Tiles with TileDirection 0 pause only when the tile asks for a guide step and the
            // count on startCountController has finished.
            if (Tile.getTile(1).isShowGuideStep && startCountController && startCountController.isDoneCount && !isGuidePaused && System.Math.Abs((newAngle - Tile.getTile(1).TileTrackDirection) % 360f) <= angleOffsetTolerant && Tile.getTile(1).TileDirection == 0)
            {
                tutorialSceneController.Pause();
                tutorialSceneController.HoldGuide.ShowTap();
                tutorialSceneController.startCountController.DisableGo();
                isGuidePaused = true;
            }
        }
        
        #endregion
    }

    public void Show(bool show)
    {
        Fire.Show(show);
        Ice.Show(show);
    }

    /// <summary>
    /// Handles a tap. It succeeds only if Flipable is set, a next tile exists and RotateAngle lies
    /// within ± that tile's ContactAngleRange. On success it grades the hit, moves the pivot to
    /// that tile and returns true; otherwise it returns false and changes nothing. The two branches
    /// differ only in which body is the pivot and which trail is cleared.
    /// </summary>
    public bool Flip()
    {
        if (!Flipable)
        {
            return false;
        }

        if (IceCenter)
        {
            // At the last tile there is no next tile, so taps there fail.
            var nextTile = Tile.Index < Tile.Track.Tiles.Length - 1 ? Tile.Track.Tiles[Tile.Index + 1] : null;

            if (nextTile != null && FuncMath.isBeetween(RotateAngle, -nextTile.ContactAngleRange, nextTile.ContactAngleRange))
            {
                // A tile with a positive PreSubbeat counts as Perfect anywhere inside its contact
                // range. Otherwise the narrowest window holding RotateAngle decides: with a
                // perfect angle of 10 and a great angle of 20, -15 scores Great.
                bool IsPerfectBeat = nextTile.PreSubbeat > 0 || FuncMath.isBeetween(RotateAngle, -nextTile.ContactPerfectAngle, nextTile.ContactPerfectAngle);
                bool IsGreatBeat = FuncMath.isBeetween(RotateAngle, -nextTile.ContactGreatAngle, nextTile.ContactGreatAngle);

                if (IsPerfectBeat)
                {
                    // Only Perfect hits mark the tile's footprint.
                    nextTile.footprintArmorial = TileController.FootprintArmorial.Perfect;
                    TrackPlayController.i.AddScore(ScoreCountController.ScoreType.Perfect);
                }
                else if (IsGreatBeat)
                {
                    TrackPlayController.i.AddScore(ScoreCountController.ScoreType.Great);
                }
                else
                {
                    TrackPlayController.i.AddScore(ScoreCountController.ScoreType.Normal);
                }


                // The pivot-to-orbiter vector in track-local space feeds CalculateAngle for the
                // new tile. This runs before the roles swap and before TorqueSpeed is updated, so
                // the sign test inside CalculateAngle still sees the previous tile's speed.
                var tv = Tile.Track.transform.InverseTransformVector((Fire.transform.position - Ice.transform.position));
                CalculateAngle(nextTile, tv);

                // Tile must switch here, because the circle, radius, freeze and end checks below
                // all read the new tile.
                Tile = nextTile;


                if (bgCircle)
                {
                    // The background ring fills to half the tile's duration measured in beats, so
                    // TileDuration 1 and BeatDuration 0.5 give 1. The progress ring restarts from
                    // zero toward that value.
                    bgCircle.fillAmount = 0.5f * (Tile.TileDuration / Tile.Track.BeatDuration);
                    progressCircle.fillAmount = 0;
                    StartCoroutine(UpdateCircleProgress());
                }
                // The orbiting body snaps onto the new tile and becomes the pivot, and IceCenter
                // toggles.
                Flip(nextTile.transform.position, Tile.SpeedScale);

                // The new radius is the tile size times one plus the Jump of the tile after the
                // new one, so a Jump of 1 doubles it. When no later tile exists, it is one tile
                // size.
                var nextTile2Jump = Tile.Index < Tile.Track.Tiles.Length - 1 ? Tile.Track.Tiles[Tile.Index + 1] : null;
                TorqueSpeed = Tile.TorqueSpeed;
                float TorqueDistance = Tile.Track.TileSize;
                if (nextTile2Jump != null)
                {
                    TorqueDistance = Tile.Track.TileSize * (nextTile2Jump.Jump + 1);
                }
                SetRotateRadius(Tile, nextTile2Jump, TorqueDistance, RotateAngle, TorqueSpeed);
                // After the swap Ice is the orbiting body, so on a jump tile its trails are hidden
                // for a frame and then cleared.
                if (Tile.Jump > 0)
                {
                    ClearTrail(Ice.transform, 1);
                }

                // A PreSubbeat tile holds the orbit still for its transform's Duration, which
                // UpdateTorque counts down.
                if (Tile.PreSubbeat > 0)
                {
                    FreezeTime = Tile.PreSubbeatTransform.Duration;
                }

                // Reaching the final tile raises onFinishTrack from this accepted tap.
                if (Tile.Index == Tile.Track.Tiles.Length - 1)
                {
                    onFinishTrack.Invoke();
                }
                return true;
            }
        }
        else
        {
            // Mirror of the branch above with Fire as the pivot; after the swap Fire orbits, so
            // its trails are the ones cleared.
            var nextTile = Tile.Index < Tile.Track.Tiles.Length - 1 ? Tile.Track.Tiles[Tile.Index + 1] : null;
            if (nextTile != null && FuncMath.isBeetween(RotateAngle, -nextTile.ContactAngleRange, nextTile.ContactAngleRange))
            {
                bool IsPerfectBeat = nextTile.PreSubbeat > 0 || FuncMath.isBeetween(RotateAngle, -nextTile.ContactPerfectAngle, nextTile.ContactPerfectAngle);
                bool IsGreatBeat = FuncMath.isBeetween(RotateAngle, -nextTile.ContactGreatAngle, nextTile.ContactGreatAngle);

                if (IsPerfectBeat)
                {
                    nextTile.footprintArmorial = TileController.FootprintArmorial.Perfect;
                    TrackPlayController.i.AddScore(ScoreCountController.ScoreType.Perfect);
                }
                else if (IsGreatBeat)
                {
                    TrackPlayController.i.AddScore(ScoreCountController.ScoreType.Great);
                }
                else
                {
                    TrackPlayController.i.AddScore(ScoreCountController.ScoreType.Normal);
                }

                var tv = Tile.Track.transform.InverseTransformVector((Ice.transform.position - Fire.transform.position));
                CalculateAngle(nextTile, tv);
                Tile = nextTile;

                if (bgCircle)
                {
                    bgCircle.fillAmount = 0.5f*(Tile.TileDuration / Tile.Track.BeatDuration);
                    progressCircle.fillAmount = 0;
                    StartCoroutine(UpdateCircleProgress());
                }
                Flip(nextTile.transform.position, Tile.SpeedScale);

                var nextTile2Jump = Tile.Index < Tile.Track.Tiles.Length - 1 ? Tile.Track.Tiles[Tile.Index + 1] : null;
                TorqueSpeed = Tile.TorqueSpeed;
                float TorqueDistance = Tile.Track.TileSize;
                if (nextTile2Jump != null)
                {
                    TorqueDistance = Tile.Track.TileSize * (nextTile2Jump.Jump + 1);
                }
                SetRotateRadius(Tile, nextTile2Jump, TorqueDistance, RotateAngle, TorqueSpeed);
                if (Tile.Jump > 0)
                {
                    ClearTrail(Fire.transform, 1);
                }
                if (Tile.PreSubbeat > 0)
                {
                    FreezeTime = Tile.PreSubbeatTransform.Duration;
                }

                if (Tile.Index == Tile.Track.Tiles.Length - 1)
                {
                    onFinishTrack.Invoke();
                }
                return true;
            }
        }


        return false;
    }

    /// <summary>
    /// Same flow as Flip(), but it also reports through isPerfectTap whether the accepted tap
    /// graded Perfect. The flag is reset first, so a rejected tap leaves it false.
    /// </summary>
    public bool Flip(ref bool isPerfectTap)
    {
        isPerfectTap = false;
        if (!Flipable)
        {
            return false;
        }

        if (IceCenter)
        {
            var nextTile = Tile.Index < Tile.Track.Tiles.Length - 1 ? Tile.Track.Tiles[Tile.Index + 1] : null;

            if (nextTile != null && FuncMath.isBeetween(RotateAngle, -nextTile.ContactAngleRange, nextTile.ContactAngleRange))
            {
                bool IsPerfectBeat = nextTile.PreSubbeat > 0 || FuncMath.isBeetween(RotateAngle, -nextTile.ContactPerfectAngle, nextTile.ContactPerfectAngle);
                bool IsGreatBeat = FuncMath.isBeetween(RotateAngle, -nextTile.ContactGreatAngle, nextTile.ContactGreatAngle);

                if (IsPerfectBeat)
                {
                    isPerfectTap = true;
                    nextTile.footprintArmorial = TileController.FootprintArmorial.Perfect;
                    TrackPlayController.i.AddScore(ScoreCountController.ScoreType.Perfect);
                }
                else if (IsGreatBeat)
                {
                    TrackPlayController.i.AddScore(ScoreCountController.ScoreType.Great);
                }
                else
                {
                    TrackPlayController.i.AddScore(ScoreCountController.ScoreType.Normal);
                }


                var tv = Tile.Track.transform.InverseTransformVector((Fire.transform.position - Ice.transform.position));
                CalculateAngle(nextTile, tv);

                Tile = nextTile;

                if (bgCircle)
                {
                    bgCircle.fillAmount = 0.5f * (Tile.TileDuration / Tile.Track.BeatDuration);
                    if (progressCircle)
                    {
                        progressCircle.fillAmount = 0;
                    }
                    StartCoroutine(UpdateCircleProgress());
                }

                Flip(nextTile.transform.position, Tile.SpeedScale);

                var nextTile2Jump = Tile.Index < Tile.Track.Tiles.Length - 1 ? Tile.Track.Tiles[Tile.Index + 1] : null;
                TorqueSpeed = Tile.TorqueSpeed;
                float TorqueDistance = Tile.Track.TileSize;
                if (nextTile2Jump != null)
                {
                    TorqueDistance = Tile.Track.TileSize * (nextTile2Jump.Jump + 1);
                }
                SetRotateRadius(Tile, nextTile2Jump, TorqueDistance, RotateAngle, TorqueSpeed);
                if (Tile.Jump > 0)
                {
                    ClearTrail(Ice.transform, 1);
                }

                if (Tile.PreSubbeat > 0)
                {
                    FreezeTime = Tile.PreSubbeatTransform.Duration;
                }

                if (Tile.Index == Tile.Track.Tiles.Length - 1)
                {
                    onFinishTrack.Invoke();
                }
                return true;
            }
        }
        else
        {
            // Mirror of the branch above with Fire as the pivot before the swap.
            var nextTile = Tile.Index < Tile.Track.Tiles.Length - 1 ? Tile.Track.Tiles[Tile.Index + 1] : null;
            if (nextTile != null && FuncMath.isBeetween(RotateAngle, -nextTile.ContactAngleRange, nextTile.ContactAngleRange))
            {
                bool IsPerfectBeat = nextTile.PreSubbeat > 0 || FuncMath.isBeetween(RotateAngle, -nextTile.ContactPerfectAngle, nextTile.ContactPerfectAngle);
                bool IsGreatBeat = FuncMath.isBeetween(RotateAngle, -nextTile.ContactGreatAngle, nextTile.ContactGreatAngle);

                if (IsPerfectBeat)
                {
                    isPerfectTap = true;
                    nextTile.footprintArmorial = TileController.FootprintArmorial.Perfect;
                    TrackPlayController.i.AddScore(ScoreCountController.ScoreType.Perfect);
                }
                else if (IsGreatBeat)
                {
                    TrackPlayController.i.AddScore(ScoreCountController.ScoreType.Great);
                }
                else
                {
                    TrackPlayController.i.AddScore(ScoreCountController.ScoreType.Normal);
                }

                var tv = Tile.Track.transform.InverseTransformVector((Ice.transform.position - Fire.transform.position));
                CalculateAngle(nextTile, tv);
                Tile = nextTile;

                if (bgCircle)
                {
                    bgCircle.fillAmount = 0.5f * (Tile.TileDuration / Tile.Track.BeatDuration);
                    progressCircle.fillAmount = 0;
                    StartCoroutine(UpdateCircleProgress());
                }
                Flip(nextTile.transform.position, Tile.SpeedScale);

                var nextTile2Jump = Tile.Index < Tile.Track.Tiles.Length - 1 ? Tile.Track.Tiles[Tile.Index + 1] : null;
                TorqueSpeed = Tile.TorqueSpeed;
                float TorqueDistance = Tile.Track.TileSize;
                if (nextTile2Jump != null)
                {
                    TorqueDistance = Tile.Track.TileSize * (nextTile2Jump.Jump + 1);
                }
                SetRotateRadius(Tile, nextTile2Jump, TorqueDistance, RotateAngle, TorqueSpeed);
                if (Tile.Jump > 0)
                {
                    ClearTrail(Fire.transform, 1);
                }
                if (Tile.PreSubbeat > 0)
                {
                    FreezeTime = Tile.PreSubbeatTransform.Duration;
                }

                if (Tile.Index == Tile.Track.Tiles.Length - 1)
                {
                    onFinishTrack.Invoke();
                }
                return true;
            }
        }


        return false;
    }

    /// <summary>
    /// Every fiftieth of a real second, adds a fiftieth of a beat to the progress ring until it
    /// reaches the background ring, so the ring gains one full fill per BeatDuration seconds.
    /// Example: BeatDuration 0.5 and a target of 1 give steps of 0.04 and 25 ticks, which is 0.5
    /// seconds. WaitForSecondsRealtime makes it independent of Time.timeScale.
    /// </summary>
    IEnumerator UpdateCircleProgress()
    {
        var delta_s = 1f/50/Tile.Track.BeatDuration;
        while (progressCircle.fillAmount < bgCircle.fillAmount)
        {
            yield return new WaitForSecondsRealtime(1f/50);
            progressCircle.fillAmount += delta_s;
        }
    }

    /// <summary>
    /// Calls TileEnd on the tile offset positions from the given one; the parameter hides the Tile
    /// field. An index outside the track is ignored rather than clamped: index 3 with offset -5
    /// gives -2, which clamps to 0, does not match, and returns.
    /// </summary>
    public void SetEnd(TileController Tile, int offset)
    {
        int TileIndex = Tile.Index + offset;
        int CorrectTileIndex = Mathf.Clamp(TileIndex, 0, Tile.Track.Tiles.Length - 1);
        if (CorrectTileIndex != TileIndex)
        {
            return;
        }

        Tile.Track.Tiles[TileIndex].TileEnd();
    }

    /// <summary>
    /// Turns a target radius into stages for the array overload. An ordinary tile gets one stage:
    /// Radius in world units, reached over the time the orbit needs to cover RotateAngle, so 360
    /// degrees at 180 per second takes 2 seconds.
    /// </summary>
    public void SetRotateRadius(TileController Tile, TileController NextTile, float Radius, float RotateAngle, float TorqueSpeed)
    {
        if (Tile != null)
        {
            // A FreeRotate tile spirals over FreeRotate + 1 stages, and only the last stage
            // reaches the full Radius. The first stage lasts for the angle beyond the extra whole
            // turns, and each later stage lasts one full turn. Example: FreeRotate 2, RotateAngle
            // -900 and speed 180 give 1 second, then 2, then 2.
            if (Tile.FreeRotate > 0)
            {
                int FreeTile = Tile.FreeRotate + 1;
                var SecondRadius = TileFreeRotateController.NormalizeTileClamp * Tile.Track.TileSize / 2;

                var Radiuses = new float[FreeTile];
                var Durations = new float[FreeTile];

                for (int i = 0; i < FreeTile; i++)
                {
                    if (i == FreeTile - 1)
                    {
                        Radiuses[i] = Radius * Tile.Track.transform.lossyScale.x;
                    }
                    else
                    {
                        // Inner stages sit between the SecondRadius/Radius and 1 -
                        // SecondRadius/Radius fractions of Radius, at step (i + 1)/FreeTile. With
                        // FreeTile 3, stage 0 is one third and stage 1 two thirds of the way
                        // across.
                        Radiuses[i] = Mathf.Lerp(0, Radius, Mathf.Lerp(SecondRadius / Radius, 1 - SecondRadius / Radius, (i + 1f) / (FreeTile + 1 - 1))) * Tile.Track.transform.lossyScale.x;
                    }

                    if (i == 0)
                    {
                        Durations[i] = Mathf.Abs((Mathf.Abs(RotateAngle) - (360 * (FreeTile - 1))) / TorqueSpeed);
                    }
                    else Durations[i] = Mathf.Abs(360 / TorqueSpeed);
                }

                SetRotateRadius(Radiuses, Durations);

                return;
            }
        }
        SetRotateRadius(new[] { Radius * Tile.Track.transform.lossyScale.x }, new[] { Mathf.Abs(RotateAngle / TorqueSpeed) });
    }

    /// <summary>
    /// Cancels any earlier schedule, then chains one tween per stage. Each stage starts after the
    /// summed durations of the stages before it and eases TorqueRadius from its value at that
    /// moment to the stage's own radius. Example: durations 1, 2 and 2 start at 0, 1 and 3 seconds.
    /// </summary>
    public void SetRotateRadius(float[] Radiuses, float[] Durations)
    {
        // Stopping the pending stages and the live tween first means a new flip replaces the
        // previous schedule instead of queuing behind it.
        foreach (var Coroutine in RotatesCoroutine)
        {
            if (Coroutine != null)
            {
                StopCoroutine(Coroutine);
            }
        }
        RotatesCoroutine.Clear();

        if (RotateRadiusAction != null)
        {
            Destroy(RotateRadiusAction);
        }

        // When the radius already equals the final target, nothing is scheduled. The earlier
        // schedule has still been cancelled, so TorqueRadius keeps its current value.
        if (TorqueRadius == Radiuses[Radiuses.Length - 1])
        {
            return;
        }

        float Duration = 0;
        for (int i = 0; i < Radiuses.Length; i++)
        {
            float Duration_temp = Durations[i];
            float Radius = Radiuses[i];

            // The curve depends on the stage count: one stage uses TorqueSwitchCurve; two use _2_0
            // then _2_1; three or more use _3_0 first, _3_2 last and _3_1 in between.
            var curve = TorqueSwitchCurve;
            if (Radiuses.Length == 2)
            {
                if (i == 0)
                {
                    curve = TorqueSwitchCurve_2_0;
                }
                else
                {
                    curve = TorqueSwitchCurve_2_1;
                }
            }
            else if (Radiuses.Length > 2)
            {
                if (i == 0)
                {
                    curve = TorqueSwitchCurve_3_0;
                }
                else if (i == Radiuses.Length - 1)
                {
                    curve = TorqueSwitchCurve_3_2;
                }
                else
                {
                    curve = TorqueSwitchCurve_3_1;
                }
            }
            // Duration_temp, Radius and curve are declared inside the loop, so each closure keeps
            // its own stage's values. OldRadius is read when the stage begins, so each stage
            // continues from wherever the previous one left the radius.
            var DelayIE = FuncGO.delayCoroutine(() => {
                if (RotateRadiusAction != null)
                {
                    Destroy(RotateRadiusAction);
                }
                var OldRadius = TorqueRadius;
                RotateRadiusAction = TweenAction.addTweenAction(gameObject, (float value) => {
                    TorqueRadius = Mathf.Lerp(OldRadius, Radius , value);
                }, new Vector2(0, 1), Duration_temp, curve);
            }, duration: Duration);
            RotatesCoroutine.Add(DelayIE);
            StartCoroutine(DelayIE);
            // Duration grows only after the stage is scheduled, so it becomes the start delay for
            // the next stage.
            Duration += Duration_temp;
        }
    }

    /// <summary>
    /// Sets RotateAngle, CountAngle and CountTime for travel toward the tile after the given one;
    /// the Tile parameter hides the field. AngleDiff, the gap between the tile's track direction
    /// and the current pivot-to-orbiter direction, is wrapped into -180..180. Example: direction
    /// 170 and current angle -170 give 340, which wraps to -20.
    /// </summary>
    void CalculateAngle(TileController Tile, Vector2 CurrentVector)
    {
        var Angle = Vector2.SignedAngle(new Vector2(1, 0), CurrentVector);

        var AngleDiff = Tile.TileTrackDirection - Angle;

        if (AngleDiff > 180)
        {
            AngleDiff = -(360 - AngleDiff);
        }
        if (AngleDiff < -180)
        {
            AngleDiff = -(-360 - AngleDiff);
        }

        var nextTile = Tile.getTile(1);
        var FreeRotateOffset = Tile.FreeRotate * 360;
        if (nextTile != null)
        {
            // The field TorqueSpeed picks the formula, and a negative speed flips the sign of
            // every term except AngleDiff. Continuing the example with positive speed, a next
            // TileDirection of 90 and FreeRotate 0: 20 - 180 + 90 = -70.
            if (TorqueSpeed >= 0)
            {
                RotateAngle = -AngleDiff - 180 + nextTile.TileDirection - FreeRotateOffset;
            }
            else
            {
                RotateAngle = -AngleDiff + 180 - nextTile.TileDirection + FreeRotateOffset;
            }
        }
        else
        {
            if (TorqueSpeed >= 0)
            {
                RotateAngle = -AngleDiff - 180 - FreeRotateOffset;
            }
            else
            {
                RotateAngle = -AngleDiff + 180 + FreeRotateOffset;
            }
        }
        CountAngle = -AngleDiff;
        // CountTime scales the tile duration by AngleDiff/RotateAngle; with -20 and -70, that is
        // 2/7 of TileDuration.
        CountTime = AngleDiff / RotateAngle * Tile.TileDuration;
    }

    /// <summary>
    /// Makes the orbiting body the pivot at CenterPosition, places the old pivot through
    /// RePosition, then toggles IceCenter. Anything that reads IceCenter after this call sees the
    /// swapped roles.
    /// </summary>
    void Flip(Vector2 CenterPosition, float SpeedScale)
    {
        if (IceCenter)
        {
            SetCenter(Ice.transform, Fire.transform, CenterPosition, SpeedScale);
            IceCenter = false;
        }
        else
        {
            SetCenter(Fire.transform, Ice.transform, CenterPosition, SpeedScale);
            IceCenter = true;
        }
    }

    /// <summary>
    /// Here CenterTransform is the old pivot and RotateTransform is the body becoming the pivot.
    /// Only x and y change; each body keeps its z.
    /// </summary>
    void SetCenter(Transform CenterTransform, Transform RotateTransform, Vector2 NewCenterPosition, float SpeedScale)
    {
        var newCenterPosition = RePosition(CenterTransform.position, RotateTransform.position, NewCenterPosition, SpeedScale);
        CenterTransform.position = new Vector3(newCenterPosition.x, newCenterPosition.y, CenterTransform.position.z);
        RotateTransform.position = new Vector3(NewCenterPosition.x, NewCenterPosition.y, RotateTransform.position.z);
    }

    void SetCenterHeartBeat(Transform CenterTransform, Transform RotateTransform, Vector2 NewCenterPosition, float SpeedScale)
    {
        var newCenterPosition = RePosition(CenterTransform.position, RotateTransform.position, NewCenterPosition, SpeedScale);

        RotateTransform.position = new Vector3(NewCenterPosition.x, NewCenterPosition.y, RotateTransform.position.z);

        TransformTrail(CenterTransform, new Vector3(newCenterPosition.x, newCenterPosition.y, CenterTransform.position.z));
    }

    /// <summary>
    /// Puts the named body at CenterPosition and the other Radius away, rotated Angle degrees about
    /// z from the +x axis. Any transform other than Ice's is handled as Fire.
    /// </summary>
    void SetCenter(Transform transform, Vector2 CenterPosition, float Angle, float Radius)
    {
        if (transform == Ice.transform)
        {
            Ice.transform.position = new Vector3(CenterPosition.x, CenterPosition.y, Ice.transform.position.z);
            Fire.transform.position = Ice.transform.position + Quaternion.Euler(0, 0, Angle) * new Vector3(Radius, 0, 0);
        }
        else
        {
            Fire.transform.position = new Vector3(CenterPosition.x, CenterPosition.y, Fire.transform.position.z);
            Ice.transform.position = Fire.transform.position + Quaternion.Euler(0, 0, Angle) * new Vector3(Radius, 0, 0);
        }
    }

    /// <summary>
    /// Returns where the old pivot goes when the orbiter moves to NewCenter. With SpeedScale 1 the
    /// old offset is kept as a pure translation, so an orbiter already sitting on NewCenter leaves
    /// Center unchanged. Other scales turn the offset by (SpeedScale - 1) times its angle to
    /// NewCenter: scale 2 with a 10-degree angle turns it 10 degrees more.
    /// </summary>
    Vector2 RePosition(Vector2 Center, Vector2 RotatePosition, Vector2 NewCenter, float SpeedScale)
    {
        var direction = RotatePosition - Center;
        var Angle = Vector2.SignedAngle(NewCenter - Center, direction);
        direction = Quaternion.Euler(0, 0, Angle * (SpeedScale - 1)) * direction;
        return NewCenter - direction;
    }

    /// <summary>
    /// Plays only while isClap is true; PlayClapSound skips that check.
    /// </summary>
    public void Clap()
    {
        if (!isClap) return;
        PlayClapSound();
    }

    public void PlayClapSound()
    {
        NativeClapSound.PlayAudio();
    }

    /// <summary>
    /// Moves a body while keeping its trail's shape. The trail points are read first, the transform
    /// is moved, then every point is shifted by the same offset. If the move changed the point
    /// count, Min keeps indexes inside both arrays, and extra points copy the last shifted captured
    /// point.
    /// </summary>
    void TransformTrail(Transform transform, Vector3 NewPosition)
    {
        var deltaPosition = NewPosition - transform.position;
        var Trails = transform.GetComponentsInChildren<TrailRenderer>();
        var Positions = Trails.Select((Trail) =>
        {
            var Buffers = new Vector3[Trail.positionCount];
            Trail.GetPositions(Buffers);
            return Buffers;
        }
        ).ToArray();
        transform.position = NewPosition;

        for (int i = 0; i < Trails.Length; i++)
        {
            var positionCount = Mathf.Min(Positions[i].Length, Trails[i].positionCount);
            for (int j = 0; j < positionCount; j++)
            {
                Trails[i].SetPosition(j, Positions[i][j] + deltaPosition);
            }
            for (int j = positionCount; j < Trails[i].positionCount; j++)
            {
                Trails[i].SetPosition(j, Positions[i][positionCount - 1] + deltaPosition);
            }
        }
    }

    /// <summary>
    /// Clears every trail at once, including those on inactive children.
    /// </summary>
    void ClearTrail(Transform transform)
    {
        foreach (var Trail in transform.GetComponentsInChildren<TrailRenderer>(true))
        {
            Trail.Clear();
        }
    }

    /// <summary>
    /// Hides each trail's object now. After the given number of frames, via FuncGO.JumpFrame, it
    /// clears the trail's points and shows it again, so the trail restarts from the body's new
    /// position.
    /// </summary>
    void ClearTrail(Transform transform, int frame)
    {
        var Trails = transform.GetComponentsInChildren<TrailRenderer>(true);
        for (int i = 0; i < Trails.Length; i++)
        {
            var Trail = Trails[i];
            Trail.gameObject.SetActive(false);
            StartCoroutine(FuncGO.JumpFrame(() =>
            {
                Trail.Clear();
                Trail.gameObject.SetActive(true);
            }, frame));
        }
    }

    /// <summary>
    /// Returns the signed angle in degrees from the pivot-to-CenterPosition direction to the
    /// pivot-to-orbiter direction, for whichever body is currently the pivot.
    /// </summary>
    float GetRotateAngle(Vector2 CenterPosition)
    {
        if (IceCenter)
        {
            return GetRotateAngle(Ice.transform, Fire.transform, CenterPosition);
        }
        else
        {
            return GetRotateAngle(Fire.transform, Ice.transform, CenterPosition);
        }
    }

    float GetRotateAngle(Transform CenterTransform, Transform RotateTransform, Vector2 NewCenterPosition)
    {
        return GetRotateAngle(CenterTransform.position, RotateTransform.position, NewCenterPosition);
    }

    float GetRotateAngle(Vector2 Center, Vector2 RotatePosition, Vector2 NewCenter)
    {
        var direction = RotatePosition - Center;
        return Vector2.SignedAngle(NewCenter - Center, direction);
    }
}
