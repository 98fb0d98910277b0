using System.Collections;

namespace IXBERO.Cloud
{
    /// <summary>
    /// A cloud request that ends with a result when its routine yields a YieldResult.
    /// </summary>
    public class CloudRequest<TResult, TError> : CloudRequest<TError>
    {
        public CloudRequest(IEnumerator routine) : base(routine)
        {
        }

        public TResult Result { get; private set; }

        protected override void SetResult(object value)
        {
            Result = (TResult)value;
        }
    }
}
