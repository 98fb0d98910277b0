using CIG;
using IXBERO.Core;
using UnityEngine;

namespace CIG
{
	/// <summary>
	/// Placed in the World or UI, this marks a spot where FlyingCurrency animations will fly from
	/// </summary>
	public class CurrencyAnimationSource : MonoBehaviour
	{
		// This value aims at which type of flying currency to generate
		[SerializeField]
		private CIGEnums.CurrencyAnimType _currencyType;

		// This affects how the position of this is calculated when creating a Flying Currency
		[SerializeField]
		[Tooltip("Raw Position uses transform.position and directly uses it to set the flying currency's position.\r\nUse this when the CurrencyAnimationSource is seen by the same camera as the CurrencyAnimator\r\n\r\nScreen Position uses transform.position, converts it through the UI Camera to a World Position which is used to set the flying currency's position.\r\nUse this when the CurrencyAnimationSource's position is originating from a click/drag/pointer event's screen position.\r\n\r\nWorld Position uses transform.position, converts it through the World Camera to a Screen Position to then convert it through the UI Camera to a World Position which is used to set the flying currency's position.\r\nUse this when the CurrencyAnimationSource is seen by the World Camera (e.g. a building).\r\n")]
		private CIGEnums.CurrencyAnimPositionType _positionType;

		/// <summary>
		/// Tells the CurrencyAnimator which kind of flying currency to create from this spot.
		/// </summary>
		public CIGEnums.CurrencyAnimType CurrencyType
		{
			get { return _currencyType; }
		}

		public CIGEnums.CurrencyAnimPositionType PositionType
		{
			get { return _positionType; }
		}

		/// <summary>
		/// Always the raw transform position; how it is converted depends on PositionType.
		/// </summary>
		public Vector3 Position
		{
			get { return transform.position; }
		}

		/// <summary>
		/// This is a generic reference that is used by the specific animators to pass a more specific reference.
		/// </summary>
		public object AnimationSoure { get; private set; }

		// Use this for initialization
		private void Start()
		{
			// Registered in Start and unregistered in OnDestroy, so the animator only holds live
			// sources.
			SingletonMonobehaviour<CurrencyAnimator>.Instance.RegisterCurrencySource(this);
		}

		private void OnDestroy()
		{
			// The reference is cleared before unregistering so that nothing keeps the object
			// passed to Init.
			Deinit();

			// The animator may already be destroyed when the scene is torn down.
			if (SingletonMonobehaviour<CurrencyAnimator>.IsAvailable)
			{
				SingletonMonobehaviour<CurrencyAnimator>.Instance.UnregisterCurrencySource(this);
			}
		}

		public void Init(object animationReference)
		{
			AnimationSoure = animationReference;
		}
		public void Deinit()
		{
			AnimationSoure = null;
		}
	}
}
