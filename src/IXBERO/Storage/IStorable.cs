using System.Collections.Generic;

namespace IXBERO.Storage
{
    /// <summary>
    /// An object that can be kept in a Storage tree. It is saved as its type name plus ToStorage(),
    /// and rebuilt with its parameterless constructor (which may be non-public) and FromStorage.
    /// </summary>
    public interface IStorable
    {
        void FromStorage(IDictionary<string, object> dict);

        IDictionary<string, object> ToStorage();
    }
}
