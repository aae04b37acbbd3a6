/*
 * Shows the player's premium points and, when they change, counts the label one unit at a time
 * toward the new value, popping the text at each step.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DropnUp
{
    public class PremiumPoints : MonoBehaviour
    {
        [Tooltip("The interval between changing each unit of points")]
        [Range(0f, 5f)]
        public float pointChangeInterval = 1.5f;

        private Text text;
        private Vector3 _textScale;

        private void Start()
        {
            text = GetComponent<Text>();
            _textScale = text.transform.localScale;

            text.text = $"{Player.Instance.data.premiumPoints}";
        }

        public void OnPointsChanged(int current, int previous) => StartCoroutine(SequentiallyChangePoints(previous, current));

        private global::System.Collections.IEnumerator SequentiallyChangePoints(int from, int to)
        {
            var interval = new WaitForSeconds(pointChangeInterval);
            var change = to - from;

            // Steps by 1 toward the target for |change| iterations, e.g. 3 to 5 shows 4 then 5,
            // pointChangeInterval apart; a change of 0 shows nothing new.
            for(int c = from, i = 0; i < Mathf.Abs(change); i++)
            {
                c += change < 0 ? -1 : 1;
                text.text = $"{c}";
                // Resetting the scale before each CloseUp makes every pop start from the size read
                // in Start.
                text.transform.localScale = _textScale;
                Fennevo.InAnimator.Instance.CloseUp(text.gameObject, 0.15f, 0.15f);
                yield return interval;
            }
        }
    }
}
