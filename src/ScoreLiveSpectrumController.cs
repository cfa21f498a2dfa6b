/*
 * Every frame it reads the fading spectrum, scales each band by SpectrumScale, clamps it to 0–1
 * and maps it through ValueCurve. Each tile then gets the band with its own index, so the spectrum
 * needs at least as many bands as there are tiles.
 */
using System.Linq;
using UnityEngine;

public class ScoreLiveSpectrumController : MonoBehaviour
{
    public AnimationCurve ValueCurve;
    public ScoreLiveSpectrumTileController[] Tiles;
    public SpectrumValueProcess SpectrumValue;
    public float SpectrumScale = 10f;
    
    void Start()
    {
        
    }

    void Update()
    {
        SetSpectrum(SpectrumValue.FadingSpectrum);
    }

    public void SetSpectrum(float[] _spectrums)
    {
        // With scale 10, a raw band of 0.05 becomes 0.5 before the curve; a raw 0.2 becomes 2 and
        // is clamped to 1.
        var spectrums = _spectrums.Select(spectrum => ValueCurve.Evaluate(Mathf.Clamp(spectrum * SpectrumScale, 0f,1f))).ToArray();
        
        for (var index = 0; index < Tiles.Length; index++)
        {
            Tiles[index].SetSpectrum(spectrums[index]);
        }
    }
}
