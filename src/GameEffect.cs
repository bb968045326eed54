using UnityEngine;

/// <summary>
/// Particles played at a point. A pooled copy (under GameEntity.pool) is reused; any other copy
/// removes itself after duration.
/// </summary>
public class GameEffect : MonoBehaviour
{
	public float duration = 2f;

	internal ParticleSystem[] particles;

	void Awake()
	{
		particles = GetComponentsInChildren<ParticleSystem>(true);
	}

	void Start()
	{
		if (transform.parent != GameEntity.pool)
			Destroy(gameObject, duration);
	}

	public void Play(Vector3 position)
	{
		transform.position = position;
		gameObject.SetActive(true);
		foreach (ParticleSystem particle in particles)
			particle.Play();
	}

	public void SetParticleColor(Color color)
	{
		foreach (ParticleSystem particle in particles)
			particle.startColor = color;
	}
}
