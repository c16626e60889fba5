// Stand-in for Unity's audio: AudioClip (a length; AudioClip.Create), AudioSource (keeps its clip, playing and
// paused state, last one-shot, pitch and volume) and the AudioMixer's exposed parameters. Nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public AudioClip lastOneShot { get; private set; }
        public float lastOneShotVolume { get; private set; }

        public void Play() { isPlaying = true; isPaused = false; }
        public void Pause() { if (isPlaying) { isPlaying = false; isPaused = true; } }
        public void UnPause() { if (isPaused) { isPaused = false; isPlaying = true; } }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { lastOneShot = clip; lastOneShotVolume = volumeScale; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public Dictionary<string, float> parameters { get; } = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
    }
}
