namespace IXBERO.Cloud
{
    /// <summary>
    /// A value that a cloud request's routine yields to end the request with it.
    /// </summary>
    internal interface ICloudYield
    {
        object Value { get; }
    }
}
