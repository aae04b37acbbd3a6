/*
 * Every 0.1 seconds, reads the audio listener's output and computes loudness as RMS and dB, plus a
 * pitch estimate from the strongest spectrum bin. It shows the value chosen by mode together with
 * the highest value seen. Reset reallocates both buffers to sampleCount and reads the output
 * sample rate. Changing mode or sampleCount in the inspector calls Reset again, so the arrays and
 * high stay in step.
 */
using System.Collections.Generic;
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Fennevo.Analysis
{
    public class SoundAnalyzer : MonoBehaviour
    {
        public enum Mode { dB, Hz, RMS }
        [OnValueChanged("Reset")]
        public Mode mode;

        [FoldoutGroup("References"), SuffixLabel("Optional")]
        public Text view;

        [Tooltip("If set, will add \"dB\" text after the value")]
        [SerializeField]
        bool addLabel = true;
        [SerializeField]
        bool showHigh = true;

        [Tooltip("The number of samples to retrieve for the stats.")]
        [OnValueChanged("Reset")]
        public int sampleCount = 1024;

        float refValue = .1f;                                                                // RMS value for 0 dB    
        /// <summary>
        /// Spectrum bins at or below this magnitude are never chosen as the peak.
        /// </summary>
        float threshold = 0.02f;

        float rmsValue;                                                                  // sound level - RMS
        float dbValue;                                                                   // sound level - dB
        float pitchValue;                                                                // sound pitch - Hz

        float[] samples;
        float[] spectrum;
        float fSample;

        int frameCount;
        float high;

        public float Current
        {
            get
            {
                switch(mode)
                {
                    case Mode.dB:
                        return dbValue;
                    case Mode.Hz:
                        return pitchValue;
                    case Mode.RMS:
                        return rmsValue;
                    default:
                        return dbValue;
                }
            }
        }

        private void Start()
        {
            Reset();
            MEC.Timing.RunCoroutine(_SlowUpdate().CancelWith(gameObject));
        }

        IEnumerator<float> _SlowUpdate()
        {
            while (gameObject != null)
            {
                UpdateStats();
                // high only grows and starts below any reading, so the first reading sets it, in
                // dB mode too where readings go below 0.
                high = Mathf.Max(high, Current);

                if (view)
                {
                    view.text = string.Format("{0} {1}{2}", Current, addLabel ? mode.ToString() : string.Empty, showHigh ? string.Format("\n{0}", high) : string.Empty);
                }

                yield return Timing.WaitForSeconds(0.1f);
            }
        }

        [Sirenix.OdinInspector.Button("Reset", Sirenix.OdinInspector.ButtonSizes.Medium)]
        public void Reset()
        {
            // GetSpectrumData needs a power-of-two length from 64 to 8192, so sampleCount must
            // stay within that.
            samples = new float[sampleCount];
            spectrum = new float[sampleCount];
            fSample = AudioSettings.outputSampleRate;
            high = float.MinValue;
        }

        void UpdateStats()
        {
            AudioListener.GetOutputData(samples, 0); // fill array with samples
            int i;
            float sum = 0;
            for (i = 0; i < sampleCount; i++)
                sum += samples[i] * samples[i]; // sum squared samples
            rmsValue = Mathf.Sqrt(sum / sampleCount); // rms = square root of average
            // An RMS of 0.01 gives 20 * log10(0.1) = -20 dB; silence gives the log of 0, negative
            // infinity, which the next line raises to -160.
            dbValue = 20 * Mathf.Log10(rmsValue / refValue); // calculate dB
            if (dbValue < -160) dbValue = -160; // clamp it to -160dB min

            AudioListener.GetSpectrumData(spectrum, 0, FFTWindow.BlackmanHarris); // fill array with spectrum

            float maxV = 0;
            var maxN = 0;

            for (i = 0; i < sampleCount; i++)
            { // find max 
                if (spectrum[i] > maxV && spectrum[i] > threshold)
                {
                    maxV = spectrum[i];
                    maxN = i; // maxN is the index of max
                }
            }
            float freqN = maxN; // pass the index to a float variable
            // Edge bins have only one neighbour, so only interior peaks are refined. When no bin
            // passes the threshold, the index stays 0 and pitch reads 0.
            if (maxN > 0 && maxN < sampleCount - 1)
            { // interpolate index using neighbours
                var dL = spectrum[maxN - 1] / spectrum[maxN];
                var dR = spectrum[maxN + 1] / spectrum[maxN];
                freqN += 0.5f * (dR * dR - dL * dL);
            }
            // Bins span 0 to half the sample rate: at 48000 Hz with 1024 bins each bin covers 23.4
            // Hz, so index 10 reads about 234 Hz.
            pitchValue = freqN * (fSample / 2) / sampleCount; // convert index to frequency
        }
    }
}
