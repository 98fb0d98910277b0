using System;
using System.Collections.Generic;

namespace IXBERO.Cloud
{
    public interface IReceivedMessage
    {
        string MessageUuid { get; }
        string FromAccountUuid { get; }
        string FromInstallUuid { get; }
        IDictionary<string, object> Data { get; }
        string MessageType { get; }
        DateTime CreatedAt { get; }

        /// <summary>
        /// Raised by the server on every update; an update must name the current version.
        /// </summary>
        int Version { get; }
    }
}
