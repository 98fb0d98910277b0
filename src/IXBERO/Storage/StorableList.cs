using System.Collections.Generic;

namespace IXBERO.Storage
{
    /// <summary>
    /// A list that can be kept in storage. Items must be storable values themselves (int, long,
    /// double, bool, string, List, Dictionary or IStorable).
    /// </summary>
    public class StorableList<T> : List<T>, IStorable
    {
        private const string ItemsKey = "items";

        public virtual void FromStorage(IDictionary<string, object> dict)
        {
            Clear();

            object items;
            if (dict.TryGetValue(ItemsKey, out items) && items is List<object>)
            {
                foreach (object item in (List<object>)items)
                {
                    Add((T)item);
                }
            }
        }

        public virtual IDictionary<string, object> ToStorage()
        {
            var items = new List<object>(Count);
            foreach (T item in this)
            {
                items.Add(item);
            }

            var dict = new Dictionary<string, object>();
            dict[ItemsKey] = items;
            return dict;
        }
    }
}
