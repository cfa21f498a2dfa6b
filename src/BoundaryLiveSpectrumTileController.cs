/*
 * Stretches Image vertically from its Start height toward MaxScale as the value goes 0→1, keeping
 * its width.
 */
using UnityEngine;

public class BoundaryLiveSpectrumTileController : MonoBehaviour
{
    public float MaxScale;
    public Transform Image;
    Vector3 StartScale;
    void Start()
    {
        StartScale = Image.localScale;
    }
    public void SetSpectrum(float Normalized)
    {
        Image.localScale = new Vector3(StartScale.x, Mathf.Lerp(StartScale.y, MaxScale, Normalized), 1);
    }
}
