/*
 * Flickers a light by turning it on or off every frame at random, with the on-chance set by speed.
 */
using UnityEngine;

public class FlickeringLights : MonoBehaviour
{
    public Light flashingLight;
    public float speed = 0.95f;
    private float randomNumber;

    // Use this for initialization
    void Start()
    {
        flashingLight.enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        randomNumber = Random.value;
        // Random.value lies in [0, 1], so with speed 0.95 the light is on in about 95% of frames;
        // with speed 1 or more it never turns off.
        if(randomNumber <= speed)
        {
            flashingLight.enabled = true;
        }
        else
        {
            flashingLight.enabled = false;
        }
    }
}
