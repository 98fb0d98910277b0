/// <summary>
/// A paid purchase of a product, kept by the store until the game marks it consumed.
/// </summary>
public class Purchase<T>
{
    public Purchase(T product, string transactionId)
    {
        Product = product;
        TransactionId = transactionId;
    }

    public T Product { get; private set; }
    public string TransactionId { get; private set; }
}
