using UnityEngine;

/// <summary>
/// Sits beside the FireAndIceController and tells when its count-in has passed.
/// </summary>
public class FireAndIceStartCountController : MonoBehaviour
{
    [System.NonSerialized]
    public bool StartCountComplete;

    public void InitStartCountParameter(TrackController track)
    {
        StartCountComplete = false;
        var fireAndIce = GetComponent<FireAndIceController>();
        // The count-in is the angle Init left to travel before the first contact.
        fireAndIce.OnBegin += () => StartCoroutine(FuncGO.delayCoroutine(() => StartCountComplete = true, Mathf.Abs(fireAndIce.RotateAngle / fireAndIce.TorqueSpeed)));
    }
}
