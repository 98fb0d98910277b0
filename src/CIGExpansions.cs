using System.Collections.Generic;
using IXBERO.Storage;
using LanvoRix;
using UnityEngine;

/// <summary>
/// Divides the island's grid into blocks of land that the player buys one by one. Only cells of
/// unlocked blocks can be built on. A locked block beside an unlocked one can be bought: it shows
/// a buy sign, and tapping the sign asks to buy it; the sign drops a chest of gold when the block
/// is bought. Which blocks are unlocked is saved under the storage key.
/// </summary>
public class CIGExpansions : MonoBehaviour
{
    public class ExpansionBlock
    {
        private readonly CIGExpansions _expansions;

        public ExpansionBlock(CIGExpansions expansions, int blockU, int blockV, GridIndex origin, GridSize size, bool automaticUnlock)
        {
            _expansions = expansions;
            BlockU = blockU;
            BlockV = blockV;
            Origin = origin;
            Size = size;
            AutomaticUnlock = automaticUnlock;
        }

        public int BlockU { get; private set; }
        public int BlockV { get; private set; }

        /// <summary>
        /// The cell with the smallest u and v.
        /// </summary>
        public GridIndex Origin { get; private set; }
        public GridSize Size { get; private set; }

        /// <summary>
        /// Such a block is never sold; the game unlocks it (an unlock building does).
        /// </summary>
        public bool AutomaticUnlock { get; private set; }

        public bool Unlocked { get; set; }

        /// <summary>
        /// Whether UnlockBlock may unlock it: it lies beside an unlocked block, or the game allows
        /// it.
        /// </summary>
        public bool CanUnlock { get; set; }

        /// <summary>
        /// The Cash price, the same for every block for sale: it grows with each block bought.
        /// </summary>
        public Currencies Price
        {
            get { return _expansions.CurrentPrice; }
        }

        public CIGBuySign BuySign { get; set; }
    }

    private const string UnlockedBlocksKey = "unlockedBlocks";

    [SerializeField]
    private int _blockSizeU = 10;
    [SerializeField]
    private int _blockSizeV = 10;
    [SerializeField]
    private CIGExpansionDefinition[] _definitions = new CIGExpansionDefinition[0];
    [SerializeField]
    private CIGBuySign _buySignPrefab;
    [SerializeField]
    private int _basePriceCash = 1000;
    [SerializeField]
    private int _buySignChestGold = 5;
    [SerializeField]
    private string _storageKey = "Expansions";
    [SerializeField]
    private StorageLifecycle _storageLifecycle = StorageLifecycle.Game;

    private ExpansionBlock[,] _blocks;
    private Dictionary<string, object> _persistent;

    #region Blocks

    public int BlocksU
    {
        get { return Blocks.GetLength(0); }
    }

    public int BlocksV
    {
        get { return Blocks.GetLength(1); }
    }

    /// <summary>
    /// The block at block coordinates, or null outside the grid or where there is no land.
    /// </summary>
    public ExpansionBlock GetBlock(int u, int v)
    {
        ExpansionBlock[,] blocks = Blocks;
        if (u < 0 || v < 0 || u >= blocks.GetLength(0) || v >= blocks.GetLength(1))
        {
            return null;
        }
        return blocks[u, v];
    }

    public ExpansionBlock GetBlockForIndex(GridIndex index)
    {
        if (index.isInvalid)
        {
            return null;
        }
        return GetBlock(index.u / _blockSizeU, index.v / _blockSizeV);
    }

    /// <summary>
    /// True for the cells of a locked block that shows a buy sign.
    /// </summary>
    public bool HasBuySign(GridIndex index)
    {
        ExpansionBlock block = GetBlockForIndex(index);
        return block != null && !block.Unlocked && block.BuySign != null;
    }

    /// <summary>
    /// Unlocks a block that CanUnlock (the caller has paid price). Its cells become buildable,
    /// its buy sign drops its chest, and the blocks beside it go on sale.
    /// </summary>
    public void UnlockBlock(ExpansionBlock block, Currencies price)
    {
        if (block == null || block.Unlocked)
        {
            return;
        }
        if (!block.CanUnlock)
        {
            Debug.LogWarning(string.Format("Expansion block ({0},{1}) cannot be unlocked yet.", block.BlockU, block.BlockV));
            return;
        }

        block.Unlocked = true;
        UnlockCells(block);

        if (block.BuySign != null)
        {
            CIGBuySign buySign = block.BuySign;
            block.BuySign = null;
            buySign.Buy(_buySignChestGold);
            Destroy(buySign.gameObject);
        }

        UpdateSaleableBlocks();
        Save();
    }

    /// <summary>
    /// Blocks are made on first use, after the grid has woken.
    /// </summary>
    private ExpansionBlock[,] Blocks
    {
        get
        {
            if (_blocks == null)
            {
                CreateBlocks();
            }
            return _blocks;
        }
    }

    private Grid Grid
    {
        get { return GetComponent<IsometricIsland>().grid; }
    }

    /// <summary>
    /// The price of the next block: the base price times one more than the blocks bought so far.
    /// </summary>
    private Currencies CurrentPrice
    {
        get
        {
            int bought = 0;
            foreach (ExpansionBlock block in Blocks)
            {
                if (block != null && block.Unlocked && !IsInitiallyUnlocked(block.BlockU, block.BlockV))
                {
                    bought++;
                }
            }
            return new Currencies("Cash", (decimal)_basePriceCash * (bought + 1));
        }
    }

    #endregion

    #region Set-up

    private void Start()
    {
        UpdateSaleableBlocks();
    }

    private void CreateBlocks()
    {
        Grid grid = Grid;
        int blocksU = (grid.Size.u + _blockSizeU - 1) / _blockSizeU;
        int blocksV = (grid.Size.v + _blockSizeV - 1) / _blockSizeV;
        _blocks = new ExpansionBlock[blocksU, blocksV];

        _persistent = Storage.Get(_storageLifecycle).GetDictionary(_storageKey);
        List<string> saved = new List<string>();
        object savedObject;
        if (_persistent.TryGetValue(UnlockedBlocksKey, out savedObject) && savedObject is List<object>)
        {
            foreach (object entry in (List<object>)savedObject)
            {
                saved.Add(entry as string);
            }
        }

        for (int u = 0; u < blocksU; u++)
        {
            for (int v = 0; v < blocksV; v++)
            {
                GridIndex origin = new GridIndex(u * _blockSizeU, v * _blockSizeV);
                GridSize size = new GridSize(Mathf.Min(_blockSizeU, grid.Size.u - origin.u), Mathf.Min(_blockSizeV, grid.Size.v - origin.v));
                if (!HasLand(grid, origin, size))
                {
                    continue;
                }

                CIGExpansionDefinition definition = FindDefinition(u, v);
                ExpansionBlock block = new ExpansionBlock(this, u, v, origin, size, definition != null && definition.automaticUnlock);
                block.Unlocked = (definition != null && definition.initiallyUnlocked) || saved.Contains(BlockKey(u, v));
                block.CanUnlock = block.Unlocked;
                _blocks[u, v] = block;

                if (block.Unlocked)
                {
                    UnlockCells(block);
                }
            }
        }
    }

    private static bool HasLand(Grid grid, GridIndex origin, GridSize size)
    {
        for (int u = origin.u; u < origin.u + size.u; u++)
        {
            for (int v = origin.v; v < origin.v + size.v; v++)
            {
                if (grid[u, v].Type != GridTypes.empty)
                {
                    return true;
                }
            }
        }
        return false;
    }

    private CIGExpansionDefinition FindDefinition(int blockU, int blockV)
    {
        foreach (CIGExpansionDefinition definition in _definitions)
        {
            if (definition != null && definition.u == blockU && definition.v == blockV)
            {
                return definition;
            }
        }
        return null;
    }

    private bool IsInitiallyUnlocked(int blockU, int blockV)
    {
        CIGExpansionDefinition definition = FindDefinition(blockU, blockV);
        return definition != null && definition.initiallyUnlocked;
    }

    private void UnlockCells(ExpansionBlock block)
    {
        Grid grid = Grid;
        for (int u = block.Origin.u; u < block.Origin.u + block.Size.u; u++)
        {
            for (int v = block.Origin.v; v < block.Origin.v + block.Size.v; v++)
            {
                grid[u, v].Unlocked = true;
            }
        }
    }

    #endregion

    #region Buy signs

    /// <summary>
    /// A locked block beside an unlocked one (not one the game unlocks itself) may be bought and
    /// gets a buy sign.
    /// </summary>
    private void UpdateSaleableBlocks()
    {
        foreach (ExpansionBlock block in Blocks)
        {
            if (block == null || block.Unlocked || block.AutomaticUnlock)
            {
                continue;
            }

            if (!block.CanUnlock && HasUnlockedNeighbour(block))
            {
                block.CanUnlock = true;
            }
            if (block.CanUnlock && block.BuySign == null)
            {
                block.BuySign = CreateBuySign(block);
            }
        }
    }

    private bool HasUnlockedNeighbour(ExpansionBlock block)
    {
        return IsUnlocked(GetBlock(block.BlockU - 1, block.BlockV))
            || IsUnlocked(GetBlock(block.BlockU + 1, block.BlockV))
            || IsUnlocked(GetBlock(block.BlockU, block.BlockV - 1))
            || IsUnlocked(GetBlock(block.BlockU, block.BlockV + 1));
    }

    private static bool IsUnlocked(ExpansionBlock block)
    {
        return block != null && block.Unlocked;
    }

    /// <summary>
    /// The sign stands on the block's middle cell, sorted like a tile there but not taking the
    /// cell; it carries the chest.
    /// </summary>
    private CIGBuySign CreateBuySign(ExpansionBlock block)
    {
        if (_buySignPrefab == null)
        {
            return null;
        }

        Grid grid = Grid;
        CIGBuySign buySign = Instantiate(_buySignPrefab, grid.transform);
        buySign.gameObject.SetActive(true);
        buySign.name = string.Format("BuySign({0},{1})", block.BlockU, block.BlockV);

        GridIndex middle = new GridIndex(block.Origin.u + block.Size.u / 2, block.Origin.v + block.Size.v / 2);
        GridTile tile = buySign.GetComponent<GridTile>();
        if (tile != null)
        {
            tile.index = middle;
            tile.UpdateTransform();
            tile.status = GridTile.Status.Created;
        }
        else
        {
            buySign.transform.localPosition = grid.GetPositionForGridIndex(middle);
        }

        buySign.EnableChest();
        Clickable.Instance(buySign.gameObject).OnClickEvent += delegate (GameObject target)
        {
            OnBuySignClicked(block);
        };
        return buySign;
    }

    private void OnBuySignClicked(ExpansionBlock block)
    {
        if (block.Unlocked || !block.CanUnlock)
        {
            return;
        }
        IsometricIsland island = GetComponent<IsometricIsland>();
        if (island.Builder.IsBuilding || island.RoadBuilder.IsBuildingRoad)
        {
            return;
        }
        PopupManager.Instance.RequestPopup(new BuyExpansionPopupRequest(block));
    }

    #endregion

    #region Saving

    private void Save()
    {
        List<object> unlocked = new List<object>();
        foreach (ExpansionBlock block in Blocks)
        {
            if (block != null && block.Unlocked)
            {
                unlocked.Add(BlockKey(block.BlockU, block.BlockV));
            }
        }
        _persistent[UnlockedBlocksKey] = unlocked;
    }

    private static string BlockKey(int blockU, int blockV)
    {
        return blockU + "," + blockV;
    }

    #endregion
}
