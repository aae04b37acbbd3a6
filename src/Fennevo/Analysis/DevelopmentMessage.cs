/*
 * Puts a message into one UI Text through the static Show, using the instance registered in Awake;
 * Show needs that Awake to have run.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

namespace Fennevo.Analysis
{
    public class DevelopmentMessage : MonoBehaviour
    {
        public static DevelopmentMessage Instance;

        [Required]
        [LabelText("UI")]
        public Text ui;

        private void Awake()
        {
            Instance = this;
        }

        public static void Show(string message)
        {
            Instance.ui.text = message;
        }
    }
}
