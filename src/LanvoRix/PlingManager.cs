/*
 * Spawns a pling overlay above the rendered object. Its position is the top centre of the
 * renderer's bounds plus a caller offset, the prefab comes from PlingAssetCollection by type, and
 * OverlayManager creates it. One overload plays a sound clip first.
 */
using UnityEngine;
using IXBERO.Core;
using CIG;

namespace LanvoRix
{
	public class PlingManager : MonoBehaviour
	{
		#region Constants
		public const float PlingOffset = 35f;
		#endregion

		#region Fields
		[SerializeField]
		private Renderer _renderer = default(Renderer);
		#endregion

		#region Methods
		public Pling Show(CIGEnums.PlingType plingType, Vector3 offset, CIGEnums.Clip sound)
		{
			SingletonMonobehaviour<CIGAudioManager>.Instance.PlayClip(sound);

			return Show(plingType, offset);
		}

		public Pling Show(CIGEnums.PlingType plingType, Vector3 offset)
		{
			var position = _renderer.bounds.center;
			position.y = _renderer.bounds.max.y;

			position += offset;

			var prefab = SingletonMonobehaviour<PlingAssetCollection>.Instance.GetAsset(plingType);
			return SingletonMonobehaviour<OverlayManager>.Instance.CreatePling(prefab, position);
		}
		#endregion
	}
}
