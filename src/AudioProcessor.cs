using UnityEngine;

/// <summary>
/// Holds the audio source whose spectrum SpectrumValueProcess reads.
/// </summary>
public class AudioProcessor : MonoBehaviour
{
    public AudioSource audioSource;
}
