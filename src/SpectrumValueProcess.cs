using UnityEngine;

/// <summary>
/// Reads the playing music's spectrum each frame into FadingSpectrum: one value a band, each falling
/// back slowly from its last peak.
/// </summary>
public class SpectrumValueProcess : MonoBehaviour
{
    public AudioProcessor audioProcessor;
    public int SampleCount = 512;
    public float FallSpeed = 0.05f;

    [System.NonSerialized]
    public float[] FadingSpectrum = new float[8];

    private float[] Spectrum;

    void Update()
    {
        if (Spectrum == null)
        {
            Spectrum = new float[SampleCount];
        }
        var source = audioProcessor.audioSource;
        if (source)
        {
            source.GetSpectrumData(Spectrum, 0, FFTWindow.BlackmanHarris);
        }
        int width = Spectrum.Length / FadingSpectrum.Length;
        for (int band = 0; band < FadingSpectrum.Length; band++)
        {
            float peak = 0;
            for (int i = band * width; i < (band + 1) * width; i++)
            {
                peak = Mathf.Max(peak, Spectrum[i]);
            }
            FadingSpectrum[band] = Mathf.Max(peak, FadingSpectrum[band] - FallSpeed * Time.deltaTime);
        }
    }
}
