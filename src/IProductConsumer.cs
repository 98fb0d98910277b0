/// <summary>
/// Hands the contents of a bought product to the player.
/// </summary>
public interface IProductConsumer
{
    /// <summary>
    /// False when the product could not be handed out; the purchase then stays unconsumed.
    /// </summary>
    bool ConsumeProduct(QUAMEZAStoreProduct product);

    /// <summary>
    /// Announces a product handed out and saved.
    /// </summary>
    void FireProductConsumedEvent(QUAMEZAStoreProduct product);
}
