/*
 * Starts the serialized particle system whenever another component calls PlayParticles.
 */
using UnityEngine;

public class AnimationParticlesActivator : MonoBehaviour
{
    [SerializeField] private ParticleSystem _particles;

    public void PlayParticles()
    {
        _particles.Play();
    }
}
