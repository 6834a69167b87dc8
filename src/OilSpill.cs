/*
 * An oil spill obstacle whose own renderer is hidden; its look comes from the particle systems on
 * its direct children, collected in Awake. It counts as dead until its action finishes, which
 * marks it cleaned and stops their emission.
 */
using System.Collections.Generic;
using UnityEngine;

public class OilSpill : Obstacle
{
	private List<ParticleSystem> m_OilParticles;

	private bool m_IsCleaned;


	protected override void Awake()
	{
		base.Awake();

		m_OilParticles = new List<ParticleSystem>();

		foreach (Transform child in transform) {
			ParticleSystem particles = child.GetComponent<ParticleSystem>();
			if (particles != null) {
				m_OilParticles.Add(particles);
			}
		}

		m_IsCleaned = false;

		renderer.enabled = false;
	}

	protected override void Start()
	{
		base.Start();
	}
	
	protected override void OnActionFinish()
	{
		// The flag is set before the base call, so anything in base.OnActionFinish that checks
		// isDead already sees the spill as cleaned.
		m_IsCleaned = true;

		base.OnActionFinish();

		foreach (ParticleSystem particles in m_OilParticles) {
			particles.enableEmission = false;
		}
	}

	public override bool isDead()
	{
		return !m_IsCleaned;
	}
}
