/*
 * Builds the Gameplay and Tutorial scenes and the game's prefabs in code. Boot runs once: it
 * creates a services object, registers popup prefabs with Resources, and hooks sceneLoaded so that
 * each load of either scene builds its object tree. Add and Fill do most of the wiring. Add makes
 * a RectTransform child and adds a component. Fill walks the component's public instance fields
 * outside Unity's own assembly and gives each unset one an empty array, a component on the same
 * object or a new child, by field type. Track, Gameplay, Tutorial and the spectrum builders then
 * set what Fill can't infer.
 */
using System;
using System.Linq;
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part: builds the game's scenes and prefabs in code, as Unity would load them from the
/// scene files, and registers the prefabs that the game loads from Resources.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Field types that Fill gives a child object of their own, named after the field and holding a
    /// new component of that type.
    /// </summary>
    static readonly Type[] ChildViews = { typeof(Text), typeof(Image), typeof(SkeletonGraphic), typeof(LineRenderer), typeof(CanvasGroup) };
    /// <summary>
    /// Set on the first Boot, so later calls return at once even though each play mode calls Boot.
    /// </summary>
    static bool booted;

    /// <summary>The objects the game keeps across scenes and its prefabs; each loaded scene is built on
    /// sceneLoaded.</summary>
    public static void Boot()
    {
        if (booted) return;
        booted = true;
        var services = new GameObject("Services");
        services.AddComponent<Bridge>();
        services.AddComponent<ShowAds>();
        Prefab<LevelUpPopupController>("Level Up Popup");
        Prefab<NotEnoughKeyPopupController>("Not Enough Key Popup");
        Prefab<NotEnoughCoinPopupController>("Not Enough Coin Popup");
        Prefab<GameplayLoadingController>("Gameplay Loading", popup: false);
        // The handler builds the scene's contents on every load of a scene with these names,
        // including the reload from GameplayController.Replay.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name == "Gameplay") Gameplay();
            if (scene.name == "Tutorial") Tutorial();
        };
        Frames.Run();
    }

    static T Prefab<T>(string path, bool popup = true) where T : Component
    {
        // Popups get a filled Popup first, so Fill on T finds that same component for a Popup
        // field instead of adding a second one.
        var prefab = Resources.Register(path, new GameObject(path));
        if (popup) Fill(prefab.AddComponent<Popup>());
        return Fill(prefab.AddComponent<T>());
    }

    /// <summary>Adds a child object holding a T, its view fields (texts, images, animators, popup)
    /// filled with their own objects and its arrays empty, as a scene's serialized data has them.</summary>
    public static T Add<T>(Component parent, string name = null, bool active = true) where T : Component
    {
        // The child is named after T when no name is given.
        var go = Child(parent, name ?? typeof(T).Name);
        // Passing active false builds UI that starts hidden, such as the continue offer or the
        // results screens.
        go.SetActive(active);
        // For T = Transform the child's own RectTransform is returned, because a second Transform
        // can't be added; Add<Transform>(canvas, "Lessons") gives a bare container.
        return go.transform is T transform ? transform : Fill(go.AddComponent<T>());
    }

    static T Fill<T>(T component) where T : Component
    {
        // Climbs from the runtime type and stops at the first base class defined in the same
        // assembly as Component, so inherited engine fields are left alone.
        for (var type = component.GetType(); type.Assembly != typeof(Component).Assembly; type = type.BaseType)
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                var value = field.GetValue(component);
                // A field counts as set when it holds a live Unity object or any other non-null
                // value; Unity's bool conversion on Object treats a destroyed object as unset.
                if (value is UnityEngine.Object o ? o : value != null) continue;
                // Arrays become empty rather than null. Animator and Popup fields take an existing
                // component of that type on the same object, or a new one, filled in turn.
                // ChildViews types, GameObject and RectTransform fields each get a new child named
                // after the field. Fields of any other type stay unset for the scene builders to
                // assign.
                if (field.FieldType.IsArray) field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), 0));
                else if (field.FieldType == typeof(Animator) || field.FieldType == typeof(Popup))
                    field.SetValue(component, Fill(component.GetComponentsInChildren<Component>(true).FirstOrDefault(c => c.gameObject == component.gameObject && field.FieldType.IsInstanceOfType(c)) ?? component.gameObject.AddComponent(field.FieldType)));
                else if (ChildViews.Contains(field.FieldType)) field.SetValue(component, Child(component, field.Name).AddComponent(field.FieldType));
                else if (field.FieldType == typeof(GameObject)) field.SetValue(component, Child(component, field.Name));
                else if (field.FieldType == typeof(RectTransform)) field.SetValue(component, Child(component, field.Name).transform);
            }
        return component;
    }

    /// <summary>A new UI object under parent, added before its components so that none wakes while
    /// the scene is built.</summary>
    static GameObject Child(Component parent, string name)
    {
        // The RectTransform is passed at creation, so the object is a UI object from the start.
        var go = new GameObject(name, typeof(RectTransform));
        // worldPositionStays false keeps the new object's local position, rotation and scale
        // instead of adjusting them to the parent.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>A tile of a track: turn in degrees, jump, free rotations, freeze in beats.</summary>
    public struct Tile
    {
        public float Turn, Freeze;
        public int Jump, FreeRotate;
        public bool Guide;
        /// <summary>
        /// The defaults give a straight tile with no jump, rotation, freeze or guide.
        /// </summary>
        public Tile(float turn = 0, int jump = 0, int freeRotate = 0, float freeze = 0, bool guide = false)
        {
            Turn = turn; Jump = jump; FreeRotate = freeRotate; Freeze = freeze; Guide = guide;
        }
    }

    /// <summary>The Gameplay scene's track: straight tiles, turns, a jump, a freeze and a free-rotate tile.</summary>
    public static Tile[] GameplayTrack =
    {
        new Tile(), new Tile(), new Tile(), new Tile(90), new Tile(-90), new Tile(), new Tile(jump: 1),
        new Tile(), new Tile(freeze: 1), new Tile(), new Tile(freeRotate: 1), new Tile(), new Tile(),
    };

    /// <summary>
    /// Builds one playable track: a TrackController with one TileController per spec in order, a
    /// music player, and the fire and ice balls with their start count and fail animation.
    /// </summary>
    public static TrackPlayController Track(Component parent, string name, Tile[] tiles, float beat = 0.5f)
    {
        var play = Add<TrackPlayController>(parent, name);
        play.Track = Add<TrackController>(play, "Tiles");
        play.Track.BeatDuration = beat;
        play.Track.Clockwise = true;
        play.Track.StartAudio.Clip = Resources.Load<AudioClip>("start note");
        foreach (var spec in tiles)
        {
            var tile = Add<TileController>(play.Track, "Tile");
            tile.TileDirection = spec.Turn;
            tile.Jump = spec.Jump;
            tile.FreeRotate = spec.FreeRotate;
            // A tile's freeze is stored as its PreSubbeat.
            tile.PreSubbeat = spec.Freeze;
            tile.isShowGuideStep = spec.Guide;
        }
        play.TrackMusicPlayer = Add<TrackMusicPlayer>(play, "Music");
        play.TrackMusicPlayer.BackgroundAudioSource = play.TrackMusicPlayer.gameObject.AddComponent<AudioSource>();
        // The background music is a 30 s, 440 Hz tone from Tone.
        play.TrackMusicPlayer.BackgroundAudioSource.clip = Tone(440, 30);
        play.FireAndIce = Add<FireAndIceController>(play, "Fire And Ice");
        play.FireAndIce.CountFrom = 4;
        play.FireAndIce.Fire = Add<FireController>(play.FireAndIce, "Fire");
        play.FireAndIce.Ice = Add<IceController>(play.FireAndIce, "Ice");
        play.FireAndIce.StartCountController = play.FireAndIce.gameObject.AddComponent<FireAndIceStartCountController>();
        play.FireAndIce.FailAnimation = play.FireAndIce.gameObject.AddComponent<FireAndIceFailAnimation>();
        // Left disabled: GameplayController's fail handler enables it, and Program reads it being
        // enabled as a miss.
        play.FireAndIce.FailAnimation.enabled = false;
        return play;
    }

    /// <summary>A sine tone of the given frequency and length.</summary>
    public static AudioClip Tone(float frequency, float seconds, int rate = 11025)
    {
        // The sample count is seconds times rate, truncated; 30 s at 11025 Hz gives 330750 mono
        // samples.
        var clip = AudioClip.Create("tone", (int)(seconds * rate), 1, rate, false);
        // Each sample is a half-amplitude sine at sample time i / rate.
        clip.SetData(Enumerable.Range(0, clip.samples).Select(i => 0.5f * (float)Math.Sin(2 * Math.PI * frequency * i / rate)).ToArray(), 0);
        return clip;
    }

    static StartCountController StartCount(Component parent)
    {
        var count = Add<StartCountController>(parent, "Start Count");
        // The start count's Go object starts hidden.
        count.Go.SetActive(false);
        return count;
    }

    /// <summary>The Gameplay scene, as Unity loads it for GameplayController.playingInfo's song.</summary>
    public static GameplayController Gameplay()
    {
        var root = new GameObject("Gameplay Scene");
        // The root stays inactive while the tree is wired, so no component's Awake or OnEnable
        // runs on half-set fields; activating it at the end wakes them all with every field
        // assigned.
        root.SetActive(false);
        var canvas = root.AddComponent<Canvas>();
        var gameplay = Add<GameplayController>(canvas, "Gameplay");
        gameplay.Track = Track(canvas, "Track", GameplayTrack);
        gameplay.RewardDiamond = 3;
        gameplay.EXP = 10;
        gameplay.ScoreCount = Add<ScoreCountController>(canvas, "Score");
        // Seven digit Texts, each given an Animator after it is created.
        gameplay.ScoreCount.text = Enumerable.Range(0, 7).Select(i => Add<Text>(gameplay.ScoreCount, "Digit " + i)).ToArray();
        foreach (var digit in gameplay.ScoreCount.text) digit.gameObject.AddComponent<Animator>();
        gameplay.StartCount = StartCount(canvas);
        gameplay.TimeCount = Add<TimeCountController>(canvas, "Time Count");
        ((RectTransform)gameplay.TimeCount.Bottom).sizeDelta = new Vector2(100, 10);
        gameplay.SaveMe = Add<SaveMeController>(canvas, "Save Me", false);
        // The continue offer gets a single trail.
        gameplay.SaveMe.Trails = new[] { Add<Transform>(gameplay.SaveMe, "Trail") };
        gameplay.GameOverUI = Add<GameOverController>(canvas, "Game Over", false);
        gameplay.GameOverUI.mapScaleDown = Add<ScaleDown>(gameplay.GameOverUI, "Map");
        gameplay.GameCompleteUI = Add<GameCompleteController>(canvas, "Game Complete", false);
        gameplay.TrialBuy = Add<TrialBuyController>(canvas, "Trial Buy", false);
        Add<PauseUIController>(canvas, "Pause", false);
        Add<CoinViewController>(canvas, "Coins");
        root.SetActive(true);
        return gameplay;
    }

    /// <summary>The Tutorial scene's lessons: a green start, turns with the TAP guide, a jump with the
    /// HOLD guide.</summary>
    public static Tile[][] TutorialLessons =
    {
        new[] { new Tile(), new Tile(), new Tile(), new Tile(), new Tile(), new Tile() },
        new[] { new Tile(), new Tile(), new Tile(), new Tile(90), new Tile(), new Tile(-90), new Tile() },
        new[] { new Tile(), new Tile(), new Tile(), new Tile(), new Tile(jump: 1), new Tile(), new Tile() },
    };

    /// <summary>The Tutorial scene, as Unity loads it: the lesson templates inactive under their parent.</summary>
    public static TutorialSceneController Tutorial()
    {
        var root = new GameObject("Tutorial Scene");
        root.SetActive(false);
        var canvas = root.AddComponent<Canvas>();
        var tutorial = Add<TutorialSceneController>(canvas, "Tutorial");
        tutorial.NextLessonDelay = 1;
        tutorial.LessonResetDelay = 1;
        var lessons = Add<Transform>(canvas, "Lessons");
        // One track per lesson, named "Lesson 0", "Lesson 1" and so on, all under the Lessons
        // container.
        tutorial.Lessons = TutorialLessons.Select((tiles, i) => Track(lessons, "Lesson " + i, tiles)).ToArray();
        // Only the first lesson gets ImmortalStart.
        tutorial.Lessons[0].Track.ImmortalStart = 2;
        // Both fields hold one shared StartCountController, which every lesson's FireAndIce is
        // also given below.
        tutorial.StartCount = tutorial.startCountController = StartCount(canvas);
        foreach (var lesson in tutorial.Lessons)
        {
            // Each lesson is an inactive template under Lessons.
            lesson.gameObject.SetActive(false);
            lesson.FireAndIce.tutorialSceneController = tutorial;
            lesson.FireAndIce.startCountController = tutorial.startCountController;
        }
        // One hidden description view per lesson, matching the lessons by index.
        tutorial.TrackGuideDescription = tutorial.Lessons.Select((l, i) => Add<TutorialTrackDescriptionViewController>(canvas, "Description " + i, false)).ToArray();
        tutorial.cameraFollower = Add<CameraFollower>(canvas, "Camera");
        tutorial.ManualCameraMove = Add<ManualCameraMoveController>(canvas, "Camera Move");
        tutorial.ManualCameraMove.CameraFollower = tutorial.cameraFollower;
        tutorial.SpectrumProcess = Add<SpectrumValueProcess>(canvas, "Spectrum");
        tutorial.SpectrumProcess.audioProcessor = tutorial.SpectrumProcess.gameObject.AddComponent<AudioProcessor>();
        tutorial.ScoreLiveSpectrum = ScoreSpectrum(canvas, tutorial.SpectrumProcess);
        tutorial.BoundaryLiveSpectrum = BoundarySpectrum(canvas);
        tutorial.SpectrumLive = Add<SpectrumLiveController>(canvas, "Spectrum Live");
        tutorial.SpectrumLive.SpectrumValue = tutorial.SpectrumProcess;
        tutorial.SpectrumLive.BoundaryLiveSpectrum = tutorial.BoundaryLiveSpectrum;
        tutorial.SpeedChangeBlink = Add<SpeedChangeBlinkController>(canvas, "Speed Blink");
        tutorial.SpeedChangeBlink.image.gameObject.SetActive(false);
        tutorial.PerfectCount = Add<PerfectCountViewController>(canvas, "Perfect Count");
        tutorial.SubbeatCount = Add<SubbeatUIViewController>(canvas, "Subbeat");
        tutorial.OverLoadView = Add<OverloadController>(canvas, "Overload", false);
        // PopupCanvas is a plain child with no component of its own.
        tutorial.PopupCanvas = (RectTransform)Child(canvas, "Popups").transform;
        tutorial.HoldGuide = Add<TutorialHoldGuideViewController>(canvas, "Hold Guide");
        tutorial.SkipButton = Add<Transform>(canvas, "Skip");
        tutorial.CongratulationView = Add<TutorialCongratulationViewController>(canvas, "Congratulation", false);
        tutorial.CoverAll = Add<SelectAlbumCoverAllController>(canvas, "Cover", false);
        root.SetActive(true);
        return tutorial;
    }

    /// <summary>
    /// A straight line from (0, 0) to (1, 1), shared by the score and boundary spectra as their
    /// value curve.
    /// </summary>
    static readonly AnimationCurve Linear = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

    public static ScoreLiveSpectrumController ScoreSpectrum(Component parent, SpectrumValueProcess process)
    {
        var spectrum = Add<ScoreLiveSpectrumController>(parent, "Score Spectrum");
        spectrum.ValueCurve = Linear;
        spectrum.SpectrumValue = process;
        // Eight bars, each with ten dots and a child Transform as its dot prefab.
        spectrum.Tiles = Enumerable.Range(0, 8).Select(i =>
        {
            var bar = Add<ScoreLiveSpectrumTileController>(spectrum, "Bar " + i);
            bar.DotCount = 10;
            bar.DotPrefab = Add<Transform>(bar, "Dot");
            return bar;
        }).ToArray();
        return spectrum;
    }

    public static BoundaryLiveSpectrumController BoundarySpectrum(Component parent)
    {
        var boundary = Add<BoundaryLiveSpectrumController>(parent, "Boundary");
        boundary.ValueCurve = Linear;
        // Each call builds a fresh set of eight bars for one side, each with MaxScale 3 and a
        // child image.
        BoundaryLiveSpectrumTileController[] Bars(string side) => Enumerable.Range(0, 8).Select(i =>
        {
            var bar = Add<BoundaryLiveSpectrumTileController>(boundary, side + " " + i);
            bar.MaxScale = 3;
            bar.Image = Add<Transform>(bar, "Image");
            return bar;
        }).ToArray();
        boundary.TopTiles = Bars("Top");
        // Top and Bottom each get their own bars, sixteen in all.
        boundary.BottomTiles = Bars("Bottom");
        return boundary;
    }
}

/// <summary>Host-side marker for a scene's canvas root.</summary>
public class Canvas : MonoBehaviour
{
}
