/*
 * Building values that can be shown, from people and profit to happiness, construction XP and free
 * text.
 */
namespace CIGEnums
{
    public enum BuildingProperty
    {
        People,
        Employees,
        Profit,
        ProfitXp,
        TimeUntilProfit,
        Happiness,
        ConstructionXp,
        Text
    }
}
