using UnityEngine;
using System;
using LanvoRix;

/// <summary>
/// Sets the Animator's Direction and Moving parameters from a movement vector, snapping it to the
/// closest configured direction.
/// </summary>
public class CIGAnimatedCreature : MonoBehaviour
{
	/// <summary>
	/// A definition of the specifics of one direction in which animals can move.
	/// </summary>
	[Serializable]
	public class DirectionDefinition {
		/// <summary>
		/// The vector direction for this type.
		/// </summary>
		public Vector2 vectorDir;

		/// <summary>
		/// The enum direction for this type.
		/// </summary>
		public Vehicle.Direction directionEnum;
	}

	/// <summary>
	/// All possible animations.
	/// </summary>
	public DirectionDefinition[] directions;

	/// <summary>
	/// Whether the sprite renderer should be hidden when still.
	/// </summary>
	public bool disappearWhenStill;

	/// <summary>
	/// Randomize speed.
	/// </summary>
	public bool randomizeSpeed = true;

    #region Cached references
    [SerializeField]
    SpriteRenderer spriteRenderer;
    [SerializeField]
    Animator animator;
    #endregion

    #region Fields
    private Vector2 _currentVector;
	private DirectionDefinition _currentAnimation;
	private bool _moving = true;
	#endregion

	void Start()
	{
		// Re-rolls the animator speed every second, starting after 0.5 s.
		if (randomizeSpeed)
			InvokeRepeating("RandomizeSpeed", 0.5f, 1f);
	}

	void FitDirection()
	{
		DirectionDefinition best = null;
		// Dot products of unit vectors are at least −1, so the first entry always beats −2. The
		// result is null only when directions is empty. A zero vector gives every dot 0, which
		// picks the first entry.
		float bestDot = -2f;

		foreach(var d in directions){
			float dot = Vector2.Dot(d.vectorDir.normalized, _currentVector); //Can find closest direction with nearly the same direction.
			if(dot > bestDot){
				bestDot = dot;
				best = d;
			}
		}

		if(best == null)
			Debug.LogError(string.Format("Could not find best fit for direction {0}.", _currentVector));
		
		_currentAnimation = best;
	}

	private void RandomizeSpeed ()
	{
		// Slow playback (0.05–0.15) while still, and 0.5–0.65 while moving.
		animator.speed = ! _moving ? UnityEngine.Random.Range(0.05f, 0.15f) : UnityEngine.Random.Range(0.5f, 0.65f);
	}

	public void SetDirection(Vector2 direction, bool moving)
	{
		_currentVector = direction.normalized;
		_moving = moving;

		FitDirection();

		// Stops before touching the animator when no direction fits.
		if(_currentAnimation == null){
            Debug.LogError("_currentAnimation is null after SelectAnimation()");
            return;
        }

        animator.SetInteger("Direction", (int)_currentAnimation.directionEnum);
        animator.SetBool("Moving", _moving);

		// With disappearWhenStill set, the sprite is hidden while still and shown again when
		// moving.
		if(this.disappearWhenStill)
			spriteRenderer.enabled = _moving;
	}

	public void SetMoving(bool moving)
	{
		_moving = moving;
		// Re-fits using the last vector given to SetDirection. Before any such call that vector is
		// zero.
		FitDirection();
        animator.SetBool("Moving", _moving);

		if(this.disappearWhenStill)
			spriteRenderer.enabled = _moving;
	}
}
