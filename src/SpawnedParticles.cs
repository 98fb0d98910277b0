using UnityEngine;

public class SpawnedParticles : MonoBehaviour
{
	public void Play()
	{
		// The object destroys itself once the longest-lasting system can have finished.
		int num = this._particleSystems.Length;
		for (int i = 0; i < num; i++)
		{
			this._particleSystems[i].Play();
		}
		Object.Destroy(base.gameObject, this.GetLongestDuration());
	}

	private float GetLongestDuration()
	{
		// With no particle systems this stays at float.MinValue, so the object is destroyed
		// straight away.
		float num = float.MinValue;
		int num2 = this._particleSystems.Length;
		for (int i = 0; i < num2; i++)
		{
			ParticleSystem.MainModule main = this._particleSystems[i].main;
			// Emission duration plus the longest possible particle life covers the last emitted
			// particle fading out.
			num = Mathf.Max(num, main.duration + main.startLifetime.constantMax);
		}
		return num;
	}

	[SerializeField]
	private ParticleSystem[] _particleSystems;
}
