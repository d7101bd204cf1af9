/*
 * Restarts its particle systems from an empty state each time the object is enabled, collecting
 * them from the children when none are assigned.
 */
using UnityEngine;

public class ParticlesRestartOnEnable : MonoBehaviour
{
    [SerializeField] [Header("editor")]
    private ParticleSystem[] _particles;

    private void Reset()
    {
        if (_particles == null || _particles.Length < 1)
        {
            _particles = GetComponentsInChildren<ParticleSystem>();
        }
    }

    private void Awake()
    {
        Reset();
    }

    private void OnEnable()
    {
        foreach (var p in _particles)
        {
            if(p == null) continue;
                
            p.Stop();
            // Clear removes leftover particles so that no earlier effect remains visible.
            p.Clear();
            p.Play();
        }
    }
}
