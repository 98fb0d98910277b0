/*
 * UI sprites that can be looked up: game icon, five stars, happiness, citizens and jobs.
 */
namespace CIGEnums
{
    public enum UISpriteType
    {
        GameIcon,
        FiveStarIcon,
        HappinessIcon,
        CitizensIcon,
        JobsIcon
    }
}
