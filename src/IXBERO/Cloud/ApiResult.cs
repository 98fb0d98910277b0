using IXBERO.Cloud.Boomlagoon.JSON;

namespace IXBERO.Cloud
{
    /// <summary>
    /// A successful answer of a cloud server.
    /// </summary>
    public class ApiResult
    {
        public ApiResult(JSONValue data)
        {
            Data = data;
        }

        /// <summary>
        /// The JSON the server answered with (an object or an array).
        /// </summary>
        public JSONValue Data { get; private set; }
    }
}
