/*
 * Fades out the particle systems under an object before the inherited delayed removal destroys it.
 * Start can set every system's start lifetime to the removal delay. Each frame, Update begins a
 * fade when the linked object is gone or, with forceFading, once the remaining time falls within
 * fadingTime. The fade freezes each particle's current colour into its start colour, and a
 * coroutine then lowers the alpha every frame.
 */
using UnityEngine;
using System.Collections;

public class FadingParticles : DelayedRemove
{
    /// <summary>
    /// When true, Start sets the particle start lifetime of each child system to seconds.
    /// </summary>
    public bool changeParticlesDuration = true;

    public float fadingTime = 0;
    public bool stopEmmission = false;
    public bool forceFading = false;
    public GameObject linkedGameObject;

    private ParticleSystem[] particleSystems;
    private bool _isFading = false;

    /// <summary>
    /// Alpha removed per fadingTime, on the 0..255 byte scale; it is overwritten with the brightest
    /// particle's alpha when a fade begins.
    /// </summary>
    private float fadingDelta = 2;

    void Start()
    {
        particleSystems = GetComponentsInChildren<ParticleSystem>();

        if (particleSystems != null && changeParticlesDuration)
        {
            foreach (var pSystem in particleSystems)
            {
                SetParticleDuration(pSystem, seconds);
            }
        }
    }

    void SetParticleDuration(ParticleSystem ps, float duration)
    {
        // The system is stopped before the change and played again after it.
        ps.Stop();
        var main = ps.main;
        main.startLifetime = duration;
        ps.Play();
    }

    protected override void Update()
    {

        if (linkedGameObject == null || (forceFading && secondsRemain <= fadingTime))
        {
            FadeOut();
        }
        base.Update();
    }

    [ContextMenu("FadeOut")]
    void FadeOut()
    {
        // Returns when there are no systems, when a fade is already running, or, without
        // forceFading, when too little time remains for a full fade.
        if (particleSystems == null || particleSystems.Length == 0
            || !forceFading && secondsRemain <= fadingTime
            || _isFading)
        {
            return;
        }
        _isFading = true;
        seconds = secondsCounter + fadingTime;
        fadingDelta = 0;
        foreach (var pSystem in particleSystems)
        {
            var particles = new ParticleSystem.Particle[pSystem.main.maxParticles];
            int n = pSystem.GetParticles(particles);
            var emission = pSystem.emission;
            float max = 0;
            var oldColors = new Color32[n];
            if (stopEmmission)
            {
                emission.enabled = false;
            }
            for (int i = 0; i < n; ++i)
            {
                oldColors[i] = particles[i].GetCurrentColor(pSystem);
                max = Mathf.Max(max, oldColors[i].a);
            }
            fadingDelta = Mathf.Max(fadingDelta, max);
            var colorModule = pSystem.colorOverLifetime;
            // Colour over lifetime is turned off so that the frozen start colours alone control
            // how the particles look during the fade.
            colorModule.enabled = false;
            for (int i = 0; i < n; ++i)
            {
                particles[i].startColor = oldColors[i];
            }
            pSystem.SetParticles(particles, n);
        }
        StartCoroutine(Fading());
    }

    IEnumerator Fading()
    {
        while (this.gameObject != null)
        {
            foreach (var pSystem in particleSystems)
            {
                var particles = new ParticleSystem.Particle[pSystem.main.maxParticles];
                int n = pSystem.GetParticles(particles);
                for (int i = 0; i < n; ++i)
                {
                    Color32 oldColor = particles[i].GetCurrentColor(pSystem);
                    // Spreading fadingDelta over fadingTime brings the brightest particle to zero
                    // in about fadingTime seconds: an alpha of 200 with a fadingTime of 2 drops by
                    // 100 per second.
                    float computedAlpha = Mathf.Max(0, oldColor.a - fadingDelta * Time.deltaTime / fadingTime);
                    // The new alpha is rounded down to a whole byte each frame: a step below one still
                    // lowers it by one, so the particles are clear by the end of fadingTime.
                    particles[i].startColor = new Color32(oldColor.r, oldColor.g, oldColor.b, (byte)Mathf.FloorToInt(computedAlpha));
                }
                pSystem.SetParticles(particles, n);
            }
            yield return null;
        }
    }
}
