/*
 * Drives the material's _DissolveAmount back and forth between 0 and 1 over time.
 */
using UnityEngine;

public class DissolveSphere : MonoBehaviour
{
    Material mat;


    // Start is called before the first frame update
    void Start()
    {
        mat = GetComponent<Renderer>().material;
    }

    // Update is called once per frame
    void Update()
    {
        // Sin ranges over -1..1, so halving it and adding 0.5 gives 0..1; one full cycle takes 2π
        // seconds, about 6.3 s.
        mat.SetFloat("_DissolveAmount", Mathf.Sin(Time.time) / 2 + 0.5f);
    }
}
