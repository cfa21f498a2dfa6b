using System;
using System.Collections;
using UnityEngine;

public static class FuncGO
{
    /// <summary>Runs the action after duration seconds of game time; start it with StartCoroutine.</summary>
    public static IEnumerator delayCoroutine(Action action, float duration)
    {
        yield return new WaitForSeconds(duration);
        action();
    }

    /// <summary>Runs the action after duration seconds of real time, so it also runs while paused.</summary>
    public static IEnumerator delayCoroutineRealtime(Action action, float duration)
    {
        yield return new WaitForSecondsRealtime(duration);
        action();
    }

    public static IEnumerator JumpFrame(Action action, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            yield return null;
        }
        action();
    }
}
