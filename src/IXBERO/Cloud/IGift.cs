using System.Collections.Generic;

namespace IXBERO.Cloud
{
    public interface IGift
    {
        string GiftId { get; }
        string SenderName { get; }
        string Type { get; }
        long Amount { get; }

        /// <summary>
        /// The gift as the data of the message that carries it.
        /// </summary>
        IDictionary<string, object> ToStorage();
    }
}
