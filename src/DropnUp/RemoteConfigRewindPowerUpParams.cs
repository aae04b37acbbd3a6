/*
 * Holds the rewind power-up's refresh rate and the number of uses after which hints stop, and
 * flattens both into a map under their remote-config keys.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using static Fennevo.Maths;

namespace DropnUp
{
    [global::System.Serializable]
    public struct RemoteConfigRewindPowerUpParams
    {
        public float refreshRate;
        public int usesUntilHintsStop;

        /// <summary>
        /// A parameterless new still zeroes both fields; only calls to this constructor apply the
        /// 300 and 6 defaults.
        /// </summary>
        public RemoteConfigRewindPowerUpParams(float refreshRate = 300, int usesUntilHintsStop = 6)
        {
            this.refreshRate = refreshRate;
            this.usesUntilHintsStop = usesUntilHintsStop;
        }

        public Dictionary<string, object> ToDictionary()
        {
            Dictionary<string, object> result = new Dictionary<string, object>();

            result.Add("powerUps_rewind_refreshRate", refreshRate);
            result.Add("powerUps_rewind_usesUntilHintsStop", usesUntilHintsStop);

            return result;
        }
    }
}
