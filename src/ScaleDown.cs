/*
 * Tweens the object from whatever scale it has when ShowMap is called to MapScale over Duration
 * seconds, in unscaled time.
 */
using UnityEngine;

public class ScaleDown : MonoBehaviour
{
    public Vector3 MapScale = new Vector3(0.8f, 0.8f, 1);
    public float Duration = 0.5f;

    /// <summary>Tweens this transform to the map's scale.</summary>
    public void ShowMap()
    {
        var from = transform.localScale;
        TweenAction.addTweenAction(gameObject, value => transform.localScale = Vector3.Lerp(from, MapScale, value), new Vector2(0, 1), Duration).ignoreTimeScale(true);
    }
}
