/// <summary>
/// Price factors the web service sets; 1 leaves a price as it is.
/// </summary>
public class WebServiceMultipliers
{
    public WebServiceMultipliers()
    {
        CommunityBuildingCostCashMultiplier = 1m;
        CommunityBuildingCostGoldMultiplier = 1m;
    }

    public WebServiceMultipliers(decimal communityBuildingCostCashMultiplier, decimal communityBuildingCostGoldMultiplier)
    {
        CommunityBuildingCostCashMultiplier = communityBuildingCostCashMultiplier;
        CommunityBuildingCostGoldMultiplier = communityBuildingCostGoldMultiplier;
    }

    public decimal CommunityBuildingCostCashMultiplier { get; private set; }
    public decimal CommunityBuildingCostGoldMultiplier { get; private set; }
}
