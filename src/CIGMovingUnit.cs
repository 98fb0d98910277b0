/*
 * Moves a unit in continuous grid coordinates toward a target point at a fixed speed each frame,
 * then places its transform and sorting order from the grid. SpawnAt must run first, because it
 * sets the grid that UpdateTransform and SetTargetLocation read. After that, the unit only moves
 * when SetTargetLocation gives it a new target, and Stop or a rejected target pins the target to
 * the current location.
 */
using UnityEngine;
using LanvoRix;

public class CIGMovingUnit : MonoBehaviour {

	private Grid				_grid;
	
	GridPoint					_movement = new GridPoint(0,0);
	GridPoint					_location = new GridPoint(0,0);
	GridPoint					_targetLocation = new GridPoint(0,0);
	
	public CIGAnimatedCreature	_animatedUnit;
	public float				_movementSpeed;
	
	Renderer					_renderer;

	public Grid grid { get { return _grid; } }
	public GridPoint position { get { return _location; } }
	public GridPoint movement { get { return _movement; } }

	void Awake()
	{
		_renderer = GetComponent<Renderer>();
	}
	
	void Update () {
		float			time = Time.deltaTime;
		GridPoint		difference = _targetLocation - _location;
		// Distance allowed this frame, e.g. speed 2 and deltaTime 0.5 give 1 grid unit.
		float			distanceMovable = _movementSpeed * time;
		float			distanceToTarget = _location.DistanceTo(_targetLocation);
		
		// first, check to see if we're close enough to overshoot the target
		if (distanceMovable >= distanceToTarget)
		{
			// This branch also runs when the unit is idle, since the distance is then zero. A
			// stopped unit is reported as not moving every frame, and _movement keeps the last
			// step taken.
			_location = _targetLocation;
			
			_animatedUnit.SetMoving(false);
		}
		else
		{
			// move towards the target
			_movement = difference.normalized.times(distanceMovable);
			// Example: a target 3 units away along u, with a step of 1, gives a normalized (1,0)
			// times 1, so the unit advances one unit and needs the snap branch on a later frame.
			_location += _movement;
			
			_animatedUnit.SetDirection(new Vector2(_movement.u, _movement.v), true);
		}
	
		UpdateTransform();
	}

	public virtual void SpawnAt(Grid citygrid, GridPoint startLocation)
	{
		_grid = citygrid;
		_targetLocation = _location = startLocation;

		UpdateTransform();
	}
	
	public void Stop()
	{
		_targetLocation = _location;
	}
	
	public void SetTargetLocation(GridPoint newTarget)
	{
		GridIndex			newIndex = new GridIndex(newTarget);
		
		// A target outside the grid, or on a tile whose Unlocked flag is true, is refused, and the
		// unit halts where it is.
		if (!_grid.IsWithinBounds(newIndex) || _grid[newIndex].Unlocked)
		{
			Stop ();
			return;
		}
		
		_targetLocation = newTarget;
	}
	
	void UpdateTransform()
	{
		Vector3			position = _grid.GetPositionForGridPoint(_location);
		
		transform.localPosition = position;
		// The sorting order is taken from the unit's grid index as a 1x1 footprint, so it layers
		// with tiles the same way a one-tile object would.
		_renderer.sortingOrder = GridTile.GetSortingOrder(new GridIndex(_location), new GridSize(1,1));
	}
}
