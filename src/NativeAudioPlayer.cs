using System.IO;
using UnityEngine;

public class NativeAudioPlayer : MonoBehaviour
{
    public string SoundName;

    /// <summary>Plays the sound named SoundName, from Resources, through an AudioSource on this object.</summary>
    public void PlayAudio()
    {
        var source = GetComponent<AudioSource>() ?? gameObject.AddComponent<AudioSource>();
        source.PlayOneShot(Resources.Load<AudioClip>(Path.GetFileNameWithoutExtension(SoundName)));
    }
}
