/*
 * Spins its object every frame by rotationSpeed degrees per second on each axis, added to the
 * current Euler angles.
 */
using UnityEngine;

public class PieceViewer : MonoBehaviour
{
    public Vector3 rotationSpeed = Vector3.one;

    void Update()
    {
        gameObject.transform.rotation = Quaternion.Euler(Vector3.Scale(rotationSpeed, new Vector3(Time.deltaTime, Time.deltaTime, Time.deltaTime)) + gameObject.transform.rotation.eulerAngles);
    }
}
