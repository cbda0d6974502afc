/*
 * Destroys its GameObject once the attached particle system has stopped and has no live particles,
 * and does nothing if no ParticleSystem is attached.
 */
using UnityEngine;

public class ParticleAutoDestroy : MonoBehaviour {

    private ParticleSystem ps;

    //--------------------------------------------------
    void Start() {
        ps = GetComponent<ParticleSystem>();
    }
    //--------------------------------------------------
    void Update() {
        if (ps && !ps.IsAlive())
        {
            Destroy(gameObject);
        }
    }
    //--------------------------------------------------
}
