/*
 * Carries a recipient account id, a type string and a data dictionary, and flattens them into a
 * string-keyed dictionary ready for serialization.
 */
using System.Collections.Generic;

namespace IXBERO.Cloud
{
  /// <summary>
  /// Message to send to server, with a simple serializer.
  /// </summary>
  public class Message
  {
    public Message(
      string toAccountUuid,
      string messageType,
      IDictionary<string, object> data
    )
    {
      this.ToAccountUuid = toAccountUuid;
      this.MessageType = messageType;
      this.Data = data;
    }

    public IDictionary<string, object> Data { get; private set; }

    public string MessageType { get; private set; }

    public string ToAccountUuid { get; private set; }

    /// <summary>
    /// The Data dictionary is stored as one nested value rather than copied key by key, so later
    /// changes to it show up in the result.
    /// </summary>
    public static IDictionary<string, object> ToJson(Message message)
    {
      var storage = new Dictionary<string, object>();
      storage.Add("messageType", message.MessageType);
      storage.Add("data", message.Data);
      storage.Add("toAccountUuid", message.ToAccountUuid);
      return storage;
    }
  }
}
