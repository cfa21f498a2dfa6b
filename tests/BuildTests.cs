/*
 * Checks helpers that the frame loop runs: delay coroutines on game time and on real time, frame
 * skipping, the tween component, the real-time hide delay of a popup, and hex color parsing.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BuildTests
{
    public BuildTests() => World.Reset();

    class Owner : MonoBehaviour
    {
        public List<string> Seen = new List<string>();

        void Start()
        {
            StartCoroutine(FuncGO.delayCoroutine(() => Seen.Add("game"), 0.5f));
            StartCoroutine(FuncGO.delayCoroutineRealtime(() => Seen.Add("real"), 0.5f));
            StartCoroutine(FuncGO.JumpFrame(() => Seen.Add("frame"), 2));
            var tween = TweenAction.addTweenAction(gameObject, value => Seen.Add("tween " + value), new Vector2(0, 10), 1f);
            tween.onFinish += () => Seen.Add("finished");
        }
    }

    [Fact]
    public void SceneBuiltInCodeRunsCoroutinesAndTweensThroughFrames()
    {
        // After two 0.25 s frames only one tween report is in the list; the 0.5 s delays and the
        // two-frame jump have not fired yet.
        var owner = new GameObject("Owner").AddComponent<Owner>();
        Frames.Run(0.25f);
        Frames.Run(0.25f);
        Assert.Equal(new[] { "tween 2.5" }, owner.Seen);

        // With timeScale 0, the real-time delay and the frame jump still fire, but the game-time
        // delay does not.
        Time.timeScale = 0;
        Frames.Run(0.25f);
        Frames.Run(0.25f);
        Assert.Contains("frame", owner.Seen);
        Assert.Contains("real", owner.Seen);
        Assert.DoesNotContain("game", owner.Seen);

        Time.timeScale = 1;
        Frames.Run(0.25f);
        Frames.Run(0.5f);
        Assert.Contains("game", owner.Seen);
        // The tween ends on its end value, 10, then fires finished and removes its component.
        Assert.Equal(new[] { "tween 10", "finished" }, owner.Seen.GetRange(owner.Seen.Count - 2, 2));
        Assert.Null(owner.GetComponent<TweenAction>());
    }

    [Fact]
    public void PopupHidesInRealTimeAfterTheReplayDelay()
    {
        var popup = new GameObject("Popup").AddComponent<Popup>();
        popup.gameObject.SetActive(false);
        popup.show();
        Assert.True(popup.gameObject.activeSelf);

        Time.timeScale = 0;
        // hide works under timeScale 0: the popup is still shown at 0.75 s and hidden by 1.25 s,
        // counted in real time.
        popup.hide();
        Frames.RunFor(0.75f);
        Assert.True(popup.gameObject.activeSelf);
        Frames.RunFor(0.5f);
        Assert.False(popup.gameObject.activeSelf);
    }

    [Fact]
    public void ColorsParseFromHex()
    {
        var color = FuncStr.parseColor("ee4c4c");
        // "ee4c4c" gives 238, 76 and 76 over 255, with alpha 1 when the string gives none.
        Assert.Equal(new[] { 238 / 255f, 76 / 255f, 76 / 255f, 1f }, new[] { color.r, color.g, color.b, color.a });
    }
}
