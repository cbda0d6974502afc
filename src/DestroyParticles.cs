/*
 * Destroys its GameObject once the attached ParticleSystem's duration has passed after Start.
 */
using UnityEngine;

public class DestroyParticles : MonoBehaviour
{
    void Start()
    {
		Destroy(gameObject, GetComponent<ParticleSystem>().duration);
    }
}
