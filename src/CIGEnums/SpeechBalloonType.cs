/*
 * Speech balloon kinds, from the advisor to cash, community, residential, unemployment, upgrade
 * and XP.
 */
namespace CIGEnums
{
    public enum SpeechBalloonType
    {
        Advisor,
        Cash,
        Community,
        Residential,
        Unemployed,
        Upgrade,
        XP
    }
}
