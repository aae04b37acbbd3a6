namespace Fennevo.Audio
{
    using Data;
    using MEC;
    using Sirenix.OdinInspector;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Audio;

#if UNITY_EDITOR
    using UnityEditor;
#endif

    [ExecuteInEditMode]
    public class SFX : SerializableBehaviour<SFXData>
    {
        public enum Global
        {
            ButtonClick,
            InvalidClick,
            ItemSelected,
            Success,
            NewHighscore,
            RankedUp,
            LifeLost,
            ExtraLifeReceived,
            AchievementUnlocked,
            ShareCompleted,
            TutorialCompleted,
            NearNextRank
        }

        Dictionary<Global, System.Func<AudioSource>> triggers = new Dictionary<Global, System.Func<AudioSource>>
        {
            { Global.ButtonClick, OnButtonClick },
            { Global.InvalidClick, OnInvalidClick },
            { Global.ItemSelected, OnItemSelected },
            { Global.Success, OnSuccess },
            { Global.NewHighscore, OnNewHighscore },
            { Global.RankedUp, OnRankedUp },
            { Global.LifeLost, OnLifeLost },
            { Global.ExtraLifeReceived, OnExtraLifeReceived },
            { Global.AchievementUnlocked, OnAchievementUnlocked },
            { Global.ShareCompleted, OnShareCompleted },
            { Global.TutorialCompleted, OnTutorialCompleted },
            { Global.NearNextRank, OnNearNextRank }
        };

        public static SFX Instance;

        [Tooltip("The list of sound effects")]
        public LabeledSound[] sounds = new LabeledSound[0];
        List<AudioSource> sources = new List<AudioSource>();

        public static AudioSource OnButtonClick()        { return Play(Instance.sounds[0]); }
        public static AudioSource OnInvalidClick()       { return Play(Instance.sounds[1]); }
        public static AudioSource OnItemSelected()       { return Play(Instance.sounds[2]); }
        public static AudioSource OnSuccess()            { return Play(Instance.sounds[3]); }
        public static AudioSource OnNewHighscore()       { return Play(Instance.sounds[4]); }
        public static AudioSource OnRankedUp()           { return Play(Instance.sounds[5]); }
        public static AudioSource OnLifeLost()           { return Play(Instance.sounds[6]); }
        public static AudioSource OnExtraLifeReceived()  { return Play(Instance.sounds[7]); }
        public static AudioSource OnAchievementUnlocked(){ return Play(Instance.sounds[8]); }
        public static AudioSource OnShareCompleted()     { return Play(Instance.sounds[9]); }
        public static AudioSource OnTutorialCompleted()  { return Play(Instance.sounds[10]); }
        public static AudioSource OnNearNextRank()       { return Play(Instance.sounds[11]); }
        public static AudioSource OnBubbleClick()        { return Play(Instance.sounds[12]); }

        public static bool Enabled
        {
            get
            {
                if (!Instance)
                {
                    return true;
                }
                return Instance.data.enabled;
            }
        }

        protected void Awake()
        {
            Instance = this;
        }

        protected override void Initialize()
        {
            data = new SFXData(true);
        }

        public static AudioSource Play(Global soundEffect)
        {
            return Instance?.triggers[soundEffect]?.Invoke();
        }

        public static AudioSource Play(Sound soundEffect, float duration = 0)
        {
            return Play(soundEffect.clip, soundEffect.output, soundEffect.volume, soundEffect.pitch, duration);
        }

        public static AudioSource Play(AudioClip clip, AudioMixerGroup output, float volume, float pitch, float duration = 0, bool allowReuseSource = true)
        {
            if (!Enabled)
            {
                return null;
            }

            if (Instance == null)
            {
                return null;
            }

            AudioSource source = allowReuseSource ? FindAvailableSource() : CreateSource();
            source.volume = volume;
            source.pitch = pitch;
            source.clip = clip;
            source.outputAudioMixerGroup = output;
            source.loop = duration != 0;
            if (duration > 0)
            {
                Timing.CallDelayed(duration, () => { if (source != null) source.Stop(); });
            }
            source.Play();
            return source;
        }

        public static void Stop()
        {
            int disabledSources = 0;
            for (int i = 0; i < Instance.sources.Count; i++)
            {
                if (Instance.sources[i].isPlaying)
                {
                    Instance.sources[i].Stop();
                    disabledSources++;
                }
            }
        }

        /// <summary>
        /// Clear all the audio overhead created by the audio manager
        /// </summary>
        /// <param name="includeActiveSources">The flag to include sources that are currently playing. Stops and clears the audio if set to true, otherwise does nothing to active sources</param>
        public static void Clear(bool includeActiveSources = false)
        {
            if (Instance == null || Instance.sources == null)
            {
                return;
            }

            var count = 0;
            for (int i = 0; i < Instance.sources.Count; i++)
            {
                if (Instance.sources[i] == null)
                {
                    Instance.sources.RemoveAt(i);
                    i--;
                    count++;
                    continue;
                }

                if (includeActiveSources || !Instance.sources[i].isPlaying)
                {
                    Object.DestroyImmediate(Instance.sources[i]);
                    Instance.sources.RemoveAt(i);
                    i--;
                    count++;
                }
            }
        }

        private static AudioSource FindAvailableSource()
        {
            foreach (var source in Instance.sources)
            {
                if (source != null && !source.isPlaying)
                {
                    return source;
                }
            }
            return CreateSource();
        }

        private static AudioSource CreateSource()
        {
            if (Instance == null)
            {
                return null;
            }
            var source = Instance.gameObject.AddComponent<AudioSource>();
            Instance.sources.Add(source);
            return Instance.sources[Instance.sources.Count - 1];
        }

        public void Toggle()
        {
            SetEnabled(!data.enabled);
        }

        public void SetEnabled(bool enable)
        {
            data.enabled = enable;
        }
    }
}
