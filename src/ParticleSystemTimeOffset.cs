/*
 * Starts the attached particle system at a random integer time from 0 to 4999.
 */
using UnityEngine;

public class ParticleSystemTimeOffset : MonoBehaviour
{
    void Start()
    {
        GetComponent<ParticleSystem>().time = Random.Range(0, 5000);
    }

    void Update()
    {

    }
}
