/*
 * Keeps a set of particle systems at one shared duration. The systems are collected from the
 * children when none are assigned, and the duration is reapplied after Inspector edits.
 */
using UnityEngine;

public class ParticlesDuration : MonoBehaviour
{
    [SerializeField] [Header("editor")]
    private ParticleSystem[] _particles;

    [SerializeField]
    private float _duration = 1f;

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
    
    public float Duration
    {
        get { return _duration; }
        set
        {
            _duration = Mathf.Max(value, 0);

            foreach (var p in _particles)
            {
                if(p == null) continue;
                
                // Unity rejects duration changes on a playing system, so each system is stopped,
                // updated and restarted.
                p.Stop();

                var m = p.main;
                m.duration = _duration;
                
                p.Play();
            }
        }
    }

    private void OnValidate()
    {
        Duration = _duration;
    }
}
