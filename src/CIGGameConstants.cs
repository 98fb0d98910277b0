/*
 * Holds fixed link constants and a set of Inspector-tunable decimal values, whose tooltips
 * describe expansion and speed-up costs, on a singleton MonoBehaviour; nothing in this class reads
 * them, so their effect lies with the code that does.
 */
using UnityEngine;

[System.Serializable]
public sealed class CIGGameConstants : IXBERO.Core.SingletonMonobehaviour<CIGGameConstants> {

  public const string EvdaBexUrl = "http://example-publisher.example/";
  public const string TelegramUrl = "https://t.me/ExamplePublisher_Channel";
  public const string FacebookUrl = "https://www.facebook.com/ExampleStudioCityBuildingGames/";
  public const string SSFacebookUrl = "http://www.facebook.com/ExampleStudioGames";
  public const string TwitterUrl = "https://twitter.com/ExampleStudio";
  public const string ObneVexUrl = "http://www.example-studio.example/";
  public const string TermsOfServiceUrl = "https://www.example-studio.example/terms-of-service/";
  public const string PrivacyPolicyUrl = "http://www.example-studio.example/privacy-policy/";
  public const string FaqUrl = "https://forums.example-studio.example/";

  [TooltipAttribute("Aantal uur dat je geld moet verdienen om het bedrag van een volledig stuk extra land bij elkaar te sparen")]
  public decimal baseRoiExpansion = 0.75m;

  [TooltipAttribute("Vermeerdering van 'Base Roi Expansion' voor elk stuk verkregen extra land. De stukken land die je aan het begin krijgt tellen niet mee.")]
  public decimal extraRoiExpansion = 0.22m;

  [TooltipAttribute("De ondergrens van het inkomen per uur voor het aanpassen van het inkomen aan de nog beschikbare direct bebouwbare ruimte op je eiland. Is je inkomen onder deze grens, wordt het niet aangepast en gelijk gesteld aan dit minimum. Is je inkomen boven deze grens, wordt het wel aangepast.")]
  public decimal minProfitPerHourForCashCost = 100000;

  [TooltipAttribute("De standaard goudprijs voor het kopen van een volledig stuk land")]
  public decimal baseGoldCost = 25m;

  [TooltipAttribute("Vermeerdering van 'Base Gold Cost' voor elk stuk verkregen extra land. De stukken land die je aan het begin krijgt tellen niet mee.")]
  public decimal extraGoldCost = 5m;

  [TooltipAttribute("Factor to translate gold cost to cash cost.")]
  public decimal goldToCashFactor = 25000;

  [TooltipAttribute("Minimum cash cost for speeding up.")]
  public decimal minimumSpeedupCostCash = 750;

  [TooltipAttribute("")]
  public decimal speedupCashCostFactor = 10;

  [TooltipAttribute("")]
  public decimal factorForSpeedupCostCash = 1;


  /// <summary>
  /// Unity does not serialize static fields, so these keep their coded values and cannot be tuned
  /// in the Inspector; they hold the same numbers as the defaults of minimumSpeedupCostCash and
  /// speedupCashCostFactor.
  /// </summary>
  public static int MINIMUM_SPEEDUP_COST_CASH = 750;
  public static int SPEEDUP_COST_CASH_FACTOR = 10;

  public string UpdateUrl {
    get {
      return "https://play.google.com/store/apps/details?id=com.example.citybuilder";
    }
  }
  /// <summary>
  /// The same identifier forms the id query parameter of UpdateUrl, so the two must change
  /// together.
  /// </summary>
  public string AppIdentifier {
    get {
      return "com.example.citybuilder";
    }
  }

}
