/*
 * Destroys its own GameObject in Awake when the running graphics API is in unsupportedDevices.
 * SupportsDevice scans the list and returns false on the first match.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Rendering;
using Object = UnityEngine.Object;

namespace Fennevo.Graphics
{
    public class LimitedDeviceTypeSupport : MonoBehaviour
    {
        public GraphicsDeviceType[] unsupportedDevices;

        private void Awake()
        {
            if(!SupportsDevice(SystemInfo.graphicsDeviceType))
            {
                Destroy(gameObject);
            }
        }

        public bool SupportsDevice(GraphicsDeviceType device)
        {
            // An empty list means every device is supported.
            for (int i = 0; i < unsupportedDevices.Length; i++)
            {
                if (unsupportedDevices[i].Equals(device))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
