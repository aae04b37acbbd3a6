/*
 * Scales the attached AudioSource's pitch once at start by a random factor within plus or minus
 * randomPercent percent; with 10, that is 0.9 to 1.1 times.
 */
using UnityEngine;

namespace EpicToonFX
{
    public class ETFXPitchRandomizer : MonoBehaviour
    {
        public float randomPercent = 10;

        private void Start()
        {
            transform.GetComponent<AudioSource>().pitch *= 1 + Random.Range(-randomPercent / 100, randomPercent / 100);
        }
    }
}
