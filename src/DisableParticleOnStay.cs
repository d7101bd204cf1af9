/*
 * Stops or plays the ParticleSystems found under this object at Awake, depending on whether target
 * moved since the previous frame: stopped while it stays put, playing while it moves, or the
 * reverse when inverse is set.
 */
using UnityEngine;

public class DisableParticleOnStay : MonoBehaviour
{
    public bool inverse = false;
    public Transform target;

    private Vector3 _lastPosition;
    private ParticleSystem[] _particles;

    private void Awake()
    {
        if (target != null)
            _lastPosition = target.position;
        _particles = GetComponentsInChildren<ParticleSystem>();
    }

    void Update()
    {
        if (target == null || _particles == null || _particles.Length == 0)
            return;

        if (!inverse)
        {
            // Unity's Vector3 equality is approximate, so tiny jitter counts as staying still.
            if (_lastPosition == target.position)
                StopParticles();
            else
                PlayParticles();
        }
        else
        {
            if (_lastPosition == target.position)
                PlayParticles();
            else
                StopParticles();
        }

        _lastPosition = target.position;
    }

    private void StopParticles()
    {
        // The first system's state stands for the whole group, so Stop and Play run only on a
        // state change, not every frame.
        if (!_particles[0].isPlaying)
            return;

        foreach (var item in _particles)
        {
            item.Stop();
        }
    }

    private void PlayParticles()
    {
        if (!_particles[0].isStopped)
            return;

        foreach (var item in _particles)
        {
            item.Play();
        }
    }
}
