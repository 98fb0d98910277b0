/*
 * Maps ParticleType keys to SpawnedParticles through the generic dictionary collection; the nested
 * Serializable subclass gives a concrete dictionary type.
 */
using System;
using CIG;
using CIGEnums;

public class ParticlesAssetCollection : DictionaryAssetCollection<ParticlesAssetCollection.Particles, ParticleType, SpawnedParticles, ParticlesAssetCollection>
{
	[Serializable]
	public class Particles : DictionaryAssetCollection<ParticlesAssetCollection.Particles, ParticleType, SpawnedParticles, ParticlesAssetCollection>.SerializableDictionary
	{
	}
}
