using UnityEngine;

/// <summary>
/// Disabled until a fail enables it; while enabled it shrinks the balls away.
/// </summary>
public class FireAndIceFailAnimation : MonoBehaviour
{
    public float ShrinkSpeed = 4;

    void Update()
    {
        var fireAndIce = GetComponent<FireAndIceController>();
        foreach (var ball in new Transform[] { fireAndIce.Fire.transform, fireAndIce.Ice.transform })
        {
            ball.localScale = Vector3.Lerp(ball.localScale, Vector3.zero, ShrinkSpeed * Time.deltaTime);
        }
    }
}
