/*
 * Plays every assigned particle system together, then destroys the object after the longest
 * duration plus maximum start lifetime.
 */
using UnityEngine;

public class SpawnedParticles : MonoBehaviour
{
	public void Play()
	{
		int count = this._particleSystems.Length;
		for (int i = 0; i < count; i++)
		{
			this._particleSystems[i].Play();
		}
		Object.Destroy(base.gameObject, this.GetLongestDuration());
	}

	private float GetLongestDuration()
	{
		float longestDuration = float.MinValue;
		int count = this._particleSystems.Length;
		for (int i = 0; i < count; i++)
		{
			ParticleSystem.MainModule main = this._particleSystems[i].main;
			// For example, a duration of 2 and a startLifetime maximum of 1.5 give a destroy delay
			// of 3.5 seconds.
			longestDuration = Mathf.Max(longestDuration, main.duration + main.startLifetime.constantMax);
		}
		return longestDuration;
	}

	[SerializeField]
	private ParticleSystem[] _particleSystems;
}
