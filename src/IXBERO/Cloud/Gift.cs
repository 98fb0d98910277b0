/*
 * Holds one gift's id, sender name, type and amount, and converts it to and from a dictionary
 * under fixed keys, which is the form gifts take as message data. FromStorage overwrites every
 * field, using empty strings and 0 for keys that are missing or fail to convert.
 */
using System;
using IXBERO.Cloud.Extensions;
using System.Collections;
using System.Collections.Generic;
using IXBERO.Storage;

namespace IXBERO.Cloud {
    public class Gift : IGift, IStorable {
        const string IdKey = "id";
        const string SenderNameKey = "senderName";
        const string TypeKey = "type";
        const string AmountKey = "amount";
        public Gift (string id, string senderName, string type, long amount) {
            GiftId = id;
            SenderName = senderName;
            Type = type;
            Amount = amount;
        }
        public string GiftId { get; private set; }
        public string SenderName { get; private set; }
        public string Type { get; private set; }
        public long Amount { get; private set; }
        public void FromStorage (IDictionary<string, object> dict) {
            GiftId = dict.GetString(IdKey, string.Empty);
            SenderName = dict.GetString(SenderNameKey, string.Empty);
            Type = dict.GetString (TypeKey, string.Empty);
            Amount = dict.GetLong (AmountKey, 0);
        }
        public IDictionary<string, object> ToStorage () {
            Dictionary<string, object> dict = new Dictionary<string, object> ();
            dict.Add (IdKey, GiftId);
            dict.Add (SenderNameKey, SenderName);
            dict.Add (TypeKey, Type);
            // Amount is stored as a long, and GetLong in FromStorage reads it back.
            dict.Add (AmountKey, Amount);
            return dict;
        }
    }
}
