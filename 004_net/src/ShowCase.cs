/*
 * Spins this object every frame by the serialized rotation, in degrees per second.
 */
using UnityEngine;

public class Showcase : MonoBehaviour
{

    [SerializeField]
    private Vector3 rotation;

    void Update()
    {
        transform.Rotate(rotation * Time.deltaTime);
    }
}
