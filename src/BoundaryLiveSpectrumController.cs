/*
 * Drives two rows of spectrum bars: SetSpectrum shapes raw spectrum values and passes each one to
 * a matching top and bottom tile. SetPosition spreads any tile row evenly along the line between
 * the StartTop and EndTop transforms. Start turns MoveSpeed into a fraction of this
 * RectTransform's width.
 */
using UnityEngine;
using System.Linq;

public class BoundaryLiveSpectrumController : MonoBehaviour
{
    public float SpectrumScale = 10f;
    public AnimationCurve ValueCurve;
    public float MoveSpeed;
    public BoundaryLiveSpectrumTileController[] TopTiles;
    public BoundaryLiveSpectrumTileController[] BottomTiles;
    public Transform StartTop, EndTop, StartBottom, EndBottom;
    public Animator Anim;
    float NormalizedMoveSpeed;
    float NormalizedPosition;
    void Start()
    {
        NormalizedMoveSpeed = MoveSpeed / GetComponent<RectTransform>().rect.width;
    }
    public void Beat()
    {

    }
    void Update()
    {

    }
    public void SetPosition(BoundaryLiveSpectrumTileController[] Tiles, float Normalized)
    {
        Vector3 StartPos = StartTop.position;
        Vector3 EndPos = EndTop.position;
        for (int i = 0; i < Tiles.Length; i++)
        {
            // Tile i sits i/(n-1) along the line past Normalized, and % 1 wraps it back to the
            // start; with 5 tiles and Normalized 0.3, tile 3 gets 0.3 + 0.75 = 1.05, which becomes
            // 0.05.
            float TilePos = Normalized + (float)i / (Tiles.Length - 1);
            TilePos %= 1f;
            Tiles[i].transform.position = Vector3.Lerp(StartPos, EndPos, TilePos);
        }
    }
    public void SetSpectrum(float[] _spectrums)
    {
        // Each raw value is multiplied by SpectrumScale, clamped to 0..1 and then reshaped by
        // ValueCurve; with scale 10, a raw 0.05 gives Evaluate(0.5).
        float[] spectrums = _spectrums
        .Select(spectrum => ValueCurve.Evaluate(Mathf.Clamp(spectrum * SpectrumScale, 0, 1)))
        .ToArray();
        // Index i feeds both rows, so spectrums and BottomTiles must each have at least
        // TopTiles.Length entries.
        for (int i = 0; i < TopTiles.Length; i++)
        {
            TopTiles[i].SetSpectrum(spectrums[i]);
            BottomTiles[i].SetSpectrum(spectrums[i]);
        }
    }
}
