// Stand-in for Unity audio (AudioClip, AudioSource, AudioMixer): plain state only; nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A blank placeholder that only has a name.</summary>
    public sealed class AudioClip : Object
    {
        AudioClip() { }
        public static AudioClip Create(string name) => new AudioClip { name = name };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        float vol = 1f;
        public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
        public bool isPlaying { get; private set; }
        /// <summary>Host: how many times Play was called.</summary>
        public int playCount;

        /// <summary>Plays until Stop: a placeholder clip has no length.</summary>
        public void Play() { isPlaying = true; playCount++; }
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.Audio
{
    /// <summary>An asset holding its exposed parameters by name.</summary>
    public class AudioMixer : ScriptableObject
    {
        readonly Dictionary<string, float> exposed = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { exposed[name] = value; return true; }
        public bool GetFloat(string name, out float value) => exposed.TryGetValue(name, out value);
    }
}
