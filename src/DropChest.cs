/*
 * Gold chest on a grid tile. Its reward is rolled once in Awake, and it can be collected only when
 * its tile is outside the grid or on an empty or unlocked cell. When its animation ends it removes
 * its tile and asks the island's drop manager to start the next drop.
 */
using LanvoRix;
using UnityEngine;

[RequireComponent(typeof(GridTile), typeof(Serializing), typeof(Clickable))]
public class DropChest : Chest 
{
    [SerializeField] private GridTile _tile;

    [SerializeField] private int _minGoldReward;
    [SerializeField] private int _maxGoldReward;

    protected override void Awake()
    {
        base.Awake();
        // The integer Random.Range excludes the maximum, so a range of 10 and 20 gives 10 to 19.
        Init(UnityEngine.Random.Range(_minGoldReward, _maxGoldReward));
    }

    public override void Collect()
    {
        if (CanCollect())
        {
            base.Collect();
        }
    }

    protected override void AnimationEnd()
    {
        IsometricIsland.GetParent(this).destroyer.DestroyTile(_tile);
        IsometricIsland.GetParent(this).GetComponent<CIGDropChestManager>().StartChestDrop();
    }

    private bool CanCollect()
    {
        // An index outside the grid counts as collectable. The bounds check also keeps the grid
        // indexer below from reading out of range.
        if (!_tile.grid.IsWithinBounds(_tile.index))
        {
            return true;
        }

        GridElement ge = _tile.grid[_tile.index.u, _tile.index.v];

        if (ge.Type == GridTypes.empty || ge.Unlocked)
        {
            return true;
        }

        return false;
    }
}
