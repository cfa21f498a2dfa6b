// Stand-in for Unity's audio (UnityEngine): clips hold samples, sources keep a play position that
// advances with real time, and GetSpectrumData computes the spectrum of the clip at that position.
// Nothing is heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FFTWindow { Rectangular, BlackmanHarris }

    public class AudioClip : Object
    {
        internal float[] data;
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, this.data, offsetSamples * channels, Math.Min(data.Length, this.data.Length - offsetSamples * channels));
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> all = new List<AudioSource>();
        bool paused;
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public float time { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>Stand-in only: the clips played with PlayOneShot, in order.</summary>
        public readonly List<AudioClip> OneShots = new List<AudioClip>();

        public AudioSource() => all.Add(this);

        public void Play()
        {
            isPlaying = clip != null;
            paused = false;
        }
        public void Pause()
        {
            paused = isPlaying;
            isPlaying = false;
        }
        public void UnPause()
        {
            isPlaying = paused || isPlaying;
            paused = false;
        }
        public void Stop()
        {
            isPlaying = paused = false;
            time = 0;
        }
        public void PlayOneShot(AudioClip clip) => OneShots.Add(clip);

        internal static void AdvanceAll(float deltaTime)
        {
            all.RemoveAll(s => s.destroyed);
            foreach (var source in all.Where(s => s.isPlaying && s.enabled && s.gameObject.activeInHierarchy))
            {
                source.time += deltaTime;
                if (source.time < source.clip.length) continue;
                if (source.loop) source.time %= source.clip.length;
                else source.Stop();
            }
        }

        /// <summary>Magnitudes of the FFT of the 2 × samples.Length clip samples at the play position
        /// (Blackman-Harris window); zeros when nothing plays.</summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            Array.Clear(samples, 0, samples.Length);
            if (!isPlaying) return;
            // Unity requires the samples buffer length to be a power of two from 64 to 8192, but
            // this stub does not check it, and the bit-reversal FFT below assumes a power-of-two
            // length.
            int n = samples.Length * 2, start = (int)(time * clip.frequency);
            var re = new double[n];
            var im = new double[n];
            for (int i = 0; i < n; i++)
            {
                int index = (start + i) * clip.channels + channel;
                double w = window == FFTWindow.Rectangular ? 1 : 0.35875 - 0.48829 * Math.Cos(2 * Math.PI * i / (n - 1)) + 0.14128 * Math.Cos(4 * Math.PI * i / (n - 1)) - 0.01168 * Math.Cos(6 * Math.PI * i / (n - 1));
                re[i] = index < clip.data.Length ? clip.data[index] * w : 0;
            }
            Fft(re, im);
            for (int k = 0; k < samples.Length; k++) samples[k] = (float)(Math.Sqrt(re[k] * re[k] + im[k] * im[k]) / n * 2);
        }

        static void Fft(double[] re, double[] im)
        {
            int n = re.Length;
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1) j ^= bit;
                j ^= bit;
                if (i < j)
                {
                    (re[i], re[j]) = (re[j], re[i]);
                    (im[i], im[j]) = (im[j], im[i]);
                }
            }
            for (int len = 2; len <= n; len <<= 1)
            {
                double angle = -2 * Math.PI / len;
                for (int i = 0; i < n; i += len)
                    for (int k = 0; k < len / 2; k++)
                    {
                        double wr = Math.Cos(angle * k), wi = Math.Sin(angle * k);
                        int a = i + k, b = i + k + len / 2;
                        double tr = re[b] * wr - im[b] * wi, ti = re[b] * wi + im[b] * wr;
                        re[b] = re[a] - tr;
                        im[b] = im[a] - ti;
                        re[a] += tr;
                        im[a] += ti;
                    }
            }
        }
    }
}
