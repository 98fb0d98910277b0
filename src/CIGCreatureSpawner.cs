using System.Collections.Generic;
using LanvoRix;
using UnityEngine;

/// <summary>
/// Puts the island's creatures on random cells of its locked land when the island starts. A
/// creature (CIGMovingUnit) keeps to the locked land and runs from taps near it (Boid).
/// </summary>
public class CIGCreatureSpawner : MonoBehaviour
{
    [SerializeField]
    private CIGMovingUnit _creaturePrefab;
    [SerializeField]
    private int _count = 3;

    private void Start()
    {
        Grid grid = GetComponent<IsometricIsland>().grid;
        CIGExpansions expansions = GetComponent<CIGExpansions>();

        List<GridIndex> cells = new List<GridIndex>();
        for (int u = 0; u < grid.Size.u; u++)
        {
            for (int v = 0; v < grid.Size.v; v++)
            {
                GridIndex index = new GridIndex(u, v);
                CIGExpansions.ExpansionBlock block = expansions.GetBlockForIndex(index);
                if (block != null && !block.Unlocked && grid[index].Type != GridTypes.empty)
                {
                    cells.Add(index);
                }
            }
        }

        for (int i = 0; i < _count && cells.Count > 0; i++)
        {
            int pick = Random.Range(0, cells.Count);
            GridIndex cell = cells[pick];
            cells.RemoveAt(pick);

            CIGMovingUnit creature = Instantiate(_creaturePrefab, grid.transform);
            creature.gameObject.SetActive(true);
            creature.SpawnAt(grid, new GridPoint(cell.u + 0.5f, cell.v + 0.5f));
        }
    }
}
