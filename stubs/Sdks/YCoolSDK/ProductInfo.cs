// Stand-in for the YCoolSDK channel SDK: the product handed to a purchase.
namespace YCoolSDK.ChannelSDK.Common
{
    public class ProductInfo
    {
        public ProductInfo(string productId, string name, string description, string price)
        {
            ProductId = productId;
            Name = name;
            Description = description;
            Price = price;
        }

        public string ProductId { get; }
        public string Name { get; }
        public string Description { get; }
        public string Price { get; }
    }
}
