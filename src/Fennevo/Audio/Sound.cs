/*
 * Groups an audio clip with the mixer group it plays through, a volume limited to 0–1 and a pitch
 * limited to -3–3 in the inspector.
 */
using UnityEngine;
using UnityEngine.Audio;
using Sirenix.OdinInspector;

namespace Fennevo.Audio
{
    [System.Serializable]
    public class Sound
    {
        [LabelText("AudioClip"), InlineButton("__Editor_Play", "Preview")]
        public AudioClip clip;
        public AudioMixerGroup output;
        [Range(0, 1)]
        public float volume = 1;
        [Range(-3, 3)]
        public float pitch = 1;

        /// <summary>
        /// The empty constructor leaves clip and output unset and keeps the defaults of volume 1
        /// and pitch 1.
        /// </summary>
        public Sound() { }

        public Sound(AudioClip clip, AudioMixerGroup output, float volume, float pitch)
        {
            this.clip = clip;
            this.output = output;
            this.volume = volume;
            this.pitch = pitch;
        }
    }
}
