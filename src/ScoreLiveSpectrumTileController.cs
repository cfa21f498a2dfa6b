/*
 * One spectrum column. Start builds DotCount dots from a hidden prefab, each placed DotVector
 * times its index from the origin. SetSpectrum then lights the dots from index 0 up to the given
 * level, so it needs Start to have run first.
 */
using UnityEngine;

public class ScoreLiveSpectrumTileController : MonoBehaviour
{
    public int DotCount;
    public Vector3 DotVector;
    public Transform DotPrefab;

    private Transform[] Dots;

    void Start()
    {
        UpdateView();
    }

    void UpdateView()
    {
        DotPrefab.gameObject.SetActive(false);
        Dots = new Transform[DotCount];
        
        for (int i = 0; i < DotCount; i++)
        {
            var _dot = Instantiate(DotPrefab, transform, false);
            _dot.localPosition = DotVector * i;
            Dots[i] = _dot;
        }
    }

    public void SetSpectrum(float Normalized)
    {
        float iterateValue = 1f/DotCount;
        // Example with DotCount 10: a value of 0.35 gives floor(3.5) = 3, so dots 0–3 light up. A
        // value of 0 still lights dot 0, and 1 gives 10, which is clamped to 9.
        int dotIndex = Mathf.Clamp(Mathf.FloorToInt(Normalized / iterateValue), 0, DotCount - 1);
        for (int i = 0; i <= dotIndex; i++)
        {
            Dots[i].gameObject.SetActive(true);
        }
        for (int i = dotIndex + 1; i < DotCount; i++)
        {
            Dots[i].gameObject.SetActive(false);
        }
    }
}
