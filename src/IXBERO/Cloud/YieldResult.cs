namespace IXBERO.Cloud
{
    /// <summary>
    /// Yielded by a cloud request's routine to end the request with this result.
    /// </summary>
    public class YieldResult<T> : ICloudYield
    {
        public YieldResult(T result)
        {
            Value = result;
        }

        public T Value { get; private set; }

        object ICloudYield.Value
        {
            get { return Value; }
        }
    }
}
