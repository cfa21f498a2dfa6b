using UnityEngine;

/// <summary>
/// Feeds the boundary bars from the live spectrum each frame.
/// </summary>
public class SpectrumLiveController : MonoBehaviour
{
    public SpectrumValueProcess SpectrumValue;
    public BoundaryLiveSpectrumController BoundaryLiveSpectrum;

    void Update()
    {
        BoundaryLiveSpectrum.SetSpectrum(SpectrumValue.FadingSpectrum);
    }
}
