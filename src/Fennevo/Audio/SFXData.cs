/*
 * Holds a single serializable on/off flag, which the constructor sets directly.
 */
using UnityEngine;

namespace Fennevo.Audio
{
    [System.Serializable]
    public struct SFXData
    {
        public bool enabled;

        public SFXData(bool enabled)
        {
            this.enabled = enabled;
        }
    }
}
