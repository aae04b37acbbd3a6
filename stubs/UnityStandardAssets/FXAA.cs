// Stand-in for the global FXAA anti-aliasing image effect that CameraManager holds: a plain component; nothing is drawn.
using UnityEngine;

public class FXAA : MonoBehaviour
{
}
