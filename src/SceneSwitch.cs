using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads a menu scene after a delay: the loading progress goes to onProgress until it is ready,
/// then the operation to onReady, which allows its activation. The work runs on an object kept with
/// DontDestroyOnLoad.
/// </summary>
public static class SceneSwitch
{
    private class Runner : MonoBehaviour
    {
    }

    public static void Setting(Action<float> onProgress = null, Action<AsyncOperation> onReady = null, float delay = 0)
    {
        Switch("Setting", onProgress, onReady, delay);
    }

    public static void SelectSong(Action<float> onProgress, Action<AsyncOperation> onReady, float delay)
    {
        Switch("Select Song", onProgress, onReady, delay);
    }

    public static void SelectAlbum(Action<float> onProgress, Action<AsyncOperation> onReady, float delay)
    {
        Switch("Select Album", onProgress, onReady, delay);
    }

    private static void Switch(string scene, Action<float> onProgress, Action<AsyncOperation> onReady, float delay)
    {
        var runner = new GameObject("Scene Switch").AddComponent<Runner>();
        UnityEngine.Object.DontDestroyOnLoad(runner.gameObject);
        runner.StartCoroutine(Load(runner, scene, onProgress ?? (progress => { }), onReady ?? (async => async.allowSceneActivation = true), delay));
    }

    private static IEnumerator Load(Runner runner, string scene, Action<float> onProgress, Action<AsyncOperation> onReady, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        var async = SceneManager.LoadSceneAsync(scene);
        async.allowSceneActivation = false;
        while (async.progress < 0.9f)
        {
            onProgress(async.progress);
            yield return null;
        }
        onReady(async);
        while (!async.isDone)
        {
            yield return null;
        }
        UnityEngine.Object.Destroy(runner.gameObject);
    }
}
