using UnityEngine;

/// <summary>
/// Removes a one-shot particle effect, such as the smoke of a placed decoration, once it has played.
/// </summary>
public class AutoDestroyParticleEffect : MonoBehaviour
{
    void Update()
    {
        ParticleSystem particle = GetComponent<ParticleSystem>();
        if (particle == null || !particle.isPlaying)
        {
            Destroy(gameObject);
        }
    }
}
