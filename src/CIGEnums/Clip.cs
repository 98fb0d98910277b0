/*
 * Named sound effects: a button click, the steps of a chest, collecting money and XP, a finished
 * purchase, level-up, quest, speedup, travel between island and world map, and upgrades.
 */
namespace CIGEnums
{
    /// <summary>
    /// Sound effects played through CIGAudioManager.
    /// </summary>
    public enum Clip
    {
        ButtonClick,
        ChestAppear,
        ChestClose,
        ChestCoins,
        ChestCollect,
        ChestDisappear,
        ChestHitFloor,
        CollectCoinsCash,
        CollectXP,
        IAPCompleted,
        LevelUp,
        QuestComplete,
        Speedup,
        ToIsland,
        ToWorldMap,
        UpgradeBuilding
    }
}
