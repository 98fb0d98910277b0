namespace IXBERO.Cloud
{
    /// <summary>
    /// Yielded by a cloud request's routine to end the request with this error.
    /// </summary>
    public class YieldError<T> : ICloudYield
    {
        public YieldError(T error)
        {
            Value = error;
        }

        public T Value { get; private set; }

        object ICloudYield.Value
        {
            get { return Value; }
        }
    }
}
