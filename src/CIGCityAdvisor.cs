using CIG.Translation;
using IXBERO.Core;
using UnityEngine;

/// <summary>
/// The city advisor: looks at the current island's numbers and tells the player what the city
/// needs most, in a popup.
/// </summary>
public class CIGCityAdvisor : SingletonMonobehaviour<CIGCityAdvisor>
{
    public CIGEnums.AdviceType AdviceType { get; private set; }

    /// <summary>
    /// Unhappy people come first, then people without a home, then people without a job.
    /// </summary>
    public void UpdateAdvise()
    {
        IslandState state = (CityIsland.Current == null) ? null : CityIsland.Current.GetComponentInChildren<IslandState>();
        if (state == null)
        {
            AdviceType = CIGEnums.AdviceType.None;
        }
        else if (state.Happiness < state.Population)
        {
            AdviceType = CIGEnums.AdviceType.Happiness;
        }
        else if (state.Population >= state.Housing)
        {
            AdviceType = CIGEnums.AdviceType.Housing;
        }
        else if (state.Jobs < state.Population)
        {
            AdviceType = CIGEnums.AdviceType.Jobs;
        }
        else
        {
            AdviceType = CIGEnums.AdviceType.None;
        }
    }

    public void Show()
    {
        UpdateAdvise();
        ILocalizedString advice = Localization.Key("city_advisor_" + AdviceType.ToString().ToLowerInvariant());
        PopupManager.Instance.RequestPopup(GenericPopupRequest.GetOkPopup(Localization.Key("city_advisor"), advice));
    }
}
