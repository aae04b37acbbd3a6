/*
 * Every 0.1 seconds, samples the current frame rate, folds it into a running average and writes
 * both to the optional Text view. The coroutine is tied to the GameObject, so it stops when the
 * object is destroyed. Reset clears the average and the sample count.
 */
using System.Collections.Generic;
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Fennevo.Analysis
{
    public class FPSCounter : MonoBehaviour
    {
        [FoldoutGroup("References"), SuffixLabel("Optional")]
        public Text view;

        [Tooltip("If set, will add \"FPS\" text after the value")]
        [SerializeField]
        bool addLabel = true;
        [SerializeField]
        bool showAverage = true;

        int frameCount;
        float average;

        public int Average
        {
            get
            {
                return Mathf.RoundToInt(average);
            }
        }

        private void Start()
        {
            Reset();
            Timing.RunCoroutine(_SlowUpdate().CancelWith(gameObject));
        }

        [Sirenix.OdinInspector.Button("Reset", Sirenix.OdinInspector.ButtonSizes.Medium)]
        public void Reset()
        {
            average = 0f;
            frameCount = 0;
        }

        IEnumerator<float> _SlowUpdate()
        {
            while (gameObject != null)
            {
                // New average
                frameCount++;
                // Dividing timeScale by the scaled deltaTime gives real frames per second; a
                // deltaTime of 0.0167 at timeScale 1 gives 60.
                float value = Mathf.RoundToInt(Time.timeScale / Time.deltaTime);
                // Incremental mean: with an average of 60 over 3 samples and a new value of 30,
                // (60*3 + 30) / 4 = 52.5.
                average = (average * (frameCount - 1) + value) / frameCount;

                if (view)
                {
                    view.text = string.Format("{0} {1}{2}", value, addLabel ? "FPS" : string.Empty, showAverage ? string.Format("\n{0} AVG", Average) : string.Empty);
                }

                yield return Timing.WaitForSeconds(0.1f);
            }
        }
    }
}
