/*
 * What a bonus field can show: nothing, the change to the next level, or a boost.
 */
namespace CIGEnums
{
    public enum BonusFieldContent
    {
        Empty,
        DeltaWithNextLevel,
        Boost
    }
}
