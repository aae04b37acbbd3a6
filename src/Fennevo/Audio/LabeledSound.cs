/*
 * Adds a string name to the clip, mixer output, volume and pitch of Sound; the constructor sets
 * the name and all four inherited fields directly.
 */
using UnityEngine;
using UnityEngine.Audio;
using Sirenix.OdinInspector;

namespace Fennevo.Audio
{
    [System.Serializable]
    public class LabeledSound : Sound
    {
        [PropertyOrder(-1)]
        public string name;

        public LabeledSound(string name, AudioClip clip, AudioMixerGroup output, float volume, float pitch)
        {
            this.name = name;
            this.clip = clip;
            this.output = output;
            this.volume = volume;
            this.pitch = pitch;
        }
    }
}
