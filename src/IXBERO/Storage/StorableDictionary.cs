using System.Collections.Generic;

namespace IXBERO.Storage
{
    /// <summary>
    /// A string-keyed dictionary that can be kept in storage. Values must be storable values
    /// themselves (int, long, double, bool, string, List, Dictionary or IStorable).
    /// </summary>
    public class StorableDictionary<T> : Dictionary<string, T>, IStorable
    {
        public virtual void FromStorage(IDictionary<string, object> dict)
        {
            Clear();

            foreach (KeyValuePair<string, object> pair in dict)
            {
                this[pair.Key] = (T)pair.Value;
            }
        }

        public virtual IDictionary<string, object> ToStorage()
        {
            var dict = new Dictionary<string, object>(Count);
            foreach (KeyValuePair<string, T> pair in this)
            {
                dict[pair.Key] = pair.Value;
            }
            return dict;
        }
    }
}
