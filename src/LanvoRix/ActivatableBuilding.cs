namespace LanvoRix
{
    /// <summary>
    /// A building that may stand on the island unused until the player activates it; activating
    /// is its first upgrade, from level 0 to 1.
    /// </summary>
    public class ActivatableBuilding : UpgradableBuilding
    {
        public bool activatable;

        /// <summary>
        /// Always true for a building that is not activatable.
        /// </summary>
        public bool Activated
        {
            get { return !activatable || CurrentLevel > 0; }
        }
    }
}
