/*
 * What a floating pling shows: cash, gold or XP.
 */
namespace CIGEnums
{
    public enum PlingType
    {
        Cash,
        Gold,
        Xp
    }
}
