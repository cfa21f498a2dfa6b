/*
 * Init must run before StartCount, because the count coroutine reads the track that Init stores;
 * Init also clears the text, hides Go and resets isDoneCount, so the view can be reused for
 * another count.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The count view: CountFrom … 1 a beat apart, then Go.
/// </summary>
public class StartCountController : MonoBehaviour
{
    public Text text;
    public GameObject Go;

    [System.NonSerialized]
    public bool isDoneCount;

    private TrackPlayController Track;

    public void Init(TrackPlayController track)
    {
        Track = track;
        isDoneCount = false;
        text.text = "";
        Go.SetActive(false);
    }

    public void StartCount()
    {
        StartCoroutine(Count());
    }

    IEnumerator Count()
    {
        // With a CountFrom of zero or less the loop is skipped and Go appears at once; the waits
        // use scaled time, so a time scale of 0 holds the count.
        for (int count = Track.FireAndIce.CountFrom; count > 0; count--)
        {
            text.text = count.ToString();
            yield return new WaitForSeconds(Track.Track.BeatDuration);
        }
        text.text = "";
        Go.SetActive(true);
        isDoneCount = true;
    }

    public void DisableGo()
    {
        Go.SetActive(false);
    }
}
