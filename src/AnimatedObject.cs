/*
 * While demo.RotationEnalbed is true, turns the object 2 degrees around y every frame, so its
 * speed follows the frame rate.
 */
using UnityEngine;

public class AnimatedObject : MonoBehaviour
{
    private Quaternion _startRotation;

    void Start()
    {
        _startRotation = this.gameObject.transform.rotation;
    }

    void Update()
    {
        if (demo.RotationEnalbed)
        {
            Vector3 _tempEulerAngle = this.gameObject.transform.rotation.eulerAngles;
            _tempEulerAngle.y += 2;

            // The rotation stored in Start is overwritten here and only serves as a buffer.
            _startRotation.eulerAngles = _tempEulerAngle;
            this.gameObject.transform.rotation = _startRotation;
        }
    }
}
