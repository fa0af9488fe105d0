/*
 * Spins this object about its Y axis at speed degrees per second; the speed can be changed while
 * running.
 */
using UnityEngine;

public class RotateCube : MonoBehaviour
{
    public float speed = 10f;

    void Update()
    {
        transform.Rotate(0, speed * Time.deltaTime, 0);
    }

    public void AdjustSpeed(float newSpeed)
    {
        speed = newSpeed;
    }
}
