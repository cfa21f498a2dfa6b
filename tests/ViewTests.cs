/*
 * Builds small scenes by hand with Scenes.Add and steps time with Frames, then checks the album
 * menu buttons, the audio spectrum display and the loading overlay. It reads their Spine animation
 * state, Animator parameters and child objects after set frame counts or seconds. Album data is
 * static, so the first test swaps it and puts it back.
 */
using System.Linq;
using Spine.Unity;
using UnityEngine;
using Xunit;

public class ViewTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test starts from World.Reset.
    /// </summary>
    public ViewTests() => World.Reset();

    [Fact]
    public void AlbumButtonsAreOnePerAlbumAndRippleOutFromTheCentre()
    {
        var albums = SongList.danceTree.Albums;
        // This gives four albums alternating between the first two: indices 0 to 3 map to albums
        // 0, 1, 0, 1. The finally block restores the list because it is static.
        SongList.danceTree.Albums = Enumerable.Range(0, 4).Select(i => albums[i % 2]).ToArray();
        try
        {
            var root = new GameObject("Select Album");
            var buttons = Scenes.Add<AlbumsButtonController>(root.transform);
            buttons.Prefab = Scenes.Add<AlbumButtonController>(buttons);
            buttons.Prefab.ActiveButton = Scenes.Add<AlbumButtonAnimationController>(buttons.Prefab);
            buttons.Prefab.ActiveButton.SpineAnimations = new[] { Scenes.Add<SkeletonGraphic>(buttons.Prefab.ActiveButton) };
            buttons.Init();
            buttons.Show();
            // The prefab is itself a child of buttons, so GetComponentsInChildren would also
            // return it and make the count five.
            var shown = buttons.GetComponentsInChildren<AlbumButtonController>().Where(b => b != buttons.Prefab).ToArray();
            Assert.Equal(4, shown.Length);
            Assert.Equal(new[] { "First Steps", "Night Drive", "First Steps", "Night Drive" }, shown.Select(b => b.AlbumName.text));
            string State(AlbumButtonController button) => button.ActiveButton.SpineAnimations[0].AnimationState.Current;
            Assert.All(shown, b => Assert.Equal("in", State(b)));

            // These checks fix the timing: 0.01s in, buttons 0 and 2 are out. Button 3 is still in
            // at 0.11s and out by 0.14s.
            buttons.AnimOut(1);
            Frames.Run(0.01f);
            Assert.Equal(new[] { "out", "in", "out", "in" }, shown.Select(State));
            Frames.Run(0.1f);
            Assert.Equal("in", State(shown[3]));
            Frames.Run(0.03f);
            Assert.Equal("out", State(shown[3]));
        }
        finally
        {
            SongList.danceTree.Albums = albums;
        }
    }

    [Fact]
    public void APlayingToneLightsItsBandAndSilenceLetsItFallBack()
    {
        var root = new GameObject("Spectrum Scene");
        var process = Scenes.Add<SpectrumValueProcess>(root.transform);
        process.audioProcessor = process.gameObject.AddComponent<AudioProcessor>();
        var source = process.gameObject.AddComponent<AudioSource>();
        process.audioProcessor.audioSource = source;
        var dots = Scenes.ScoreSpectrum(root.transform, process);
        var boundary = Scenes.BoundarySpectrum(root.transform);
        var live = Scenes.Add<SpectrumLiveController>(root.transform);
        live.SpectrumValue = process;
        live.BoundaryLiveSpectrum = boundary;
        // 3000 Hz at 11025 Hz falls in the fifth of eight bands.
        source.clip = Scenes.Tone(3000, 5);
        source.Play();
        Frames.RunFor(0.2f);
        // This counts the instantiated dots in one band tile. Band 4 is the fifth band,
        // zero-based.
        int Lit(int band) => dots.Tiles[band].GetComponentsInChildren<Transform>().Count(t => t.name == "Dot(Clone)");
        float Bar(int band) => boundary.TopTiles[band].Image.localScale.y;
        Assert.Equal(10, Lit(4));
        Assert.All(new[] { 0, 1, 2, 6, 7 }, band => Assert.Equal(1, Lit(band)));
        // The last argument sets the precision in decimal places, so 3 is compared to two
        // decimals.
        Assert.Equal(3, Bar(4), 2);
        Assert.All(new[] { 0, 1, 2, 6, 7 }, band => Assert.True(Bar(band) < 1.5f));

        source.Stop();
        // The peak is taken right after Stop. After one second the value must still be above zero
        // but clearly lower, so it fades and does not cut off. After six seconds it is zero.
        float peak = process.FadingSpectrum[4];
        Frames.RunFor(1);
        Assert.InRange(process.FadingSpectrum[4], 0.01f, peak - 0.01f);
        Frames.RunFor(5);
        Assert.Equal(0, process.FadingSpectrum[4]);
        Assert.Equal(1, Lit(4));
        Assert.Equal(1, Bar(4), 2);
    }

    [Fact]
    public void TheLoadingOverlayShowsAPercentageAndItsHideStates()
    {
        var loading = GameplayLoadingController.CreateLoading(new GameObject("Canvas").transform);
        // After one frame the show flag is set. The Spine object stays inactive until 0.2s have
        // passed.
        Frames.Run();
        Assert.True(loading.anim.GetBool("show"));
        Assert.False(loading.SpineAnimation.gameObject.activeSelf);
        Frames.RunFor(0.2f);
        Assert.True(loading.SpineAnimation.gameObject.activeSelf);
        Assert.Equal("in", loading.SpineAnimation.AnimationState.Current);
        Assert.Equal(new[] { "idle" }, loading.SpineAnimation.AnimationState.Queued);

        loading.SetPercentage(42);
        Assert.Equal("42%", loading.text.text);
        loading.Hide();
        // The hide integer steps from 1 to 2 when HideBackground follows Hide.
        Assert.Equal(1, loading.anim.GetInteger("hide"));
        Assert.False(loading.anim.GetBool("show"));
        Assert.Equal("out", loading.SpineAnimation.AnimationState.Current);
        loading.HideBackground();
        Assert.Equal(2, loading.anim.GetInteger("hide"));
    }
}
