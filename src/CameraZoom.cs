/*
 * Each frame, places this object at (-position, position, position) in local space; for example,
 * position 2 gives (-2, 2, 2).
 */
using UnityEngine;

public class CameraZoom : MonoBehaviour
{
    public float position = 1f;

    void Update()
    {
        transform.localPosition = new Vector3(-position, position, position);
    }

    public void AdjustPosition(float newPosition)
    {
        position = newPosition;
    }
}
