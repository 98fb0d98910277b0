/// <summary>
/// Requests the BuyExpansionPopupState popup, queued, for the given expansion block.
/// </summary>
public class BuyExpansionPopupRequest: PopupRequest {
  public BuyExpansionPopupRequest(CIGExpansions.ExpansionBlock block)
    : base(typeof(BuyExpansionPopupState), true) {
    Block = block;
  }
  public CIGExpansions.ExpansionBlock Block { get; private set; }
}
