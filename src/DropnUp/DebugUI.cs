/*
 * Each fixed step, fills a column of Text labels with the optimal-resolution text and four bloom
 * settings of the main camera's CameraManager. Start clones the template four times into the same
 * parent and offsets each clone, then FixedUpdate writes into the five labels by fixed index.
 */
using Fennevo;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace DropnUp {
    public sealed class DebugUI : MonoBehaviour {
        [Required]
        public Text template;

        /// <summary>
        /// The Y position change per Text element.
        /// </summary>
        [Tooltip("The Y position change per Text element.")]
        public float offsetPerText = -18.5f;
        private Text[] texts;

        private void Start() {
            texts = new Text[] {
                template,
                Instantiate(template, template.transform.parent),
                Instantiate(template, template.transform.parent),
                Instantiate(template, template.transform.parent),
                Instantiate(template, template.transform.parent)
            };
            for (int i = 1; i < texts.Length; i++) {
                // Clone i gets a Y offset of offsetPerText × i, so with -18.5 the clone at index 4
                // gets -74.
                ObjectManager.MoveY(texts[i].gameObject, offsetPerText * i);
            }
        }

        private void FixedUpdate() {
            // The null-coalescing keeps the label blank when no optimal-resolution text is
            // returned.
            template.text = OptimalResolution.Instance.DisplayOptimalResolution() ?? "";
            texts[1].text = $"{CameraManager.Instance.bloom.threshold}";
            texts[2].text = $"{CameraManager.Instance.bloom.intensity}";
            texts[3].text = $"{CameraManager.Instance.bloom.blurSize}";
            texts[4].text = $"{CameraManager.Instance.bloom.blurIterations}";
        }
    }
}
