/*
 * Wraps an error value in a YieldError whose type argument is inferred from the argument.
 */
using IXBERO.Cloud;

namespace IXBERO.Common
{
    public static class YieldFactory
    {
        public static YieldError<T> Error<T>(T error)
        {
            return new YieldError<T>(error);
        }
    }
}
