/*
 * Turns a deserialized message dictionary into a message object whose properties can only be set
 * from inside this class, through FromJson.
 */
using System;
using System.Collections.Generic;

namespace IXBERO.Cloud {
    public class ReceivedMessage : IReceivedMessage {
        public ReceivedMessage() {}

        public string MessageUuid { get; private set; }
        public string FromAccountUuid { get; private set; }
        public string FromInstallUuid { get; private set; }
        public IDictionary<string, object> Data { get; private set; }
        public string MessageType { get; private set; }
        public DateTime CreatedAt { get; private set; }
        public int Version { get; private set; }

        public static ReceivedMessage FromJson(object json)
        {
            if (json is Dictionary<string, object>) {
                var Dict = (Dictionary<string, object>) json;
                // Only "messageUuid" is checked; the other keys are indexed and cast directly, so
                // a missing key throws KeyNotFoundException and a value of the wrong type throws
                // InvalidCastException.
                if (Dict.ContainsKey("messageUuid")) {
                    var ReceivedMessage = new ReceivedMessage();
                    ReceivedMessage.MessageUuid = (string) Dict["messageUuid"];
                    ReceivedMessage.MessageType = (string) Dict["messageType"];
                    ReceivedMessage.Data = (IDictionary<string, object>) Dict["data"];
                    ReceivedMessage.FromAccountUuid = (string) Dict["fromAccountUuid"];
                    ReceivedMessage.FromInstallUuid = (string) Dict["fromInstallUuid"];
                    // The version must be boxed as a double, as JSON numbers are, and
                    // Convert.ToInt32 rounds half to even, so 3.0 gives 3 and 2.5 gives 2.
                    ReceivedMessage.Version         = Convert.ToInt32((double) Dict["version"]);

                    return ReceivedMessage;
                }
            }
            return null;
        }
    }
}
