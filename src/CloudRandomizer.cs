/*
 * Gives the particle system a random emission rate between 0 and 5 on wake-up, then activates its
 * object.
 */
using UnityEngine;

public class CloudRandomizer: MonoBehaviour 
{
	public ParticleSystem ourParticle;
	[HideInInspector]
	public float CloudRate;

	void Awake()
	{
		ParticleSystem.EmissionModule ourEmission = ourParticle.emission;
		CloudRate = Random.Range(0f,5f);
		ourEmission.rateOverTime = CloudRate;
		ourParticle.gameObject.SetActive(true);
	}
}
