/*
 * Spins this object on all three axes, at a set number of degrees per second for each.
 */
using UnityEngine;

public class RotateObjects : MonoBehaviour
{
    public float speedX, speedY, speedZ;
    void Update()
    {
        transform.Rotate(speedX * Time.deltaTime, speedY * Time.deltaTime, speedZ * Time.deltaTime);
    }
}
