using System;
using System.Collections;
using UnityEngine;

namespace IXBERO.Cloud
{
    /// <summary>
    /// A cloud call made of a routine, which starts running when the request is made; yield the
    /// request to wait for its end. The routine may yield anything a coroutine waits on (other
    /// requests among them), and ends the request early by yielding a YieldError or YieldResult:
    /// the first of those sets Error or Result and the routine runs no further.
    /// </summary>
    public class CloudRequest<TError> : CustomYieldInstruction
    {
        private readonly IEnumerator _routine;
        private bool _done;

        public CloudRequest(IEnumerator routine)
        {
            _routine = routine;
            CloudRequestRunner.Run(Drive());
        }

        public TError Error { get; private set; }

        public override bool keepWaiting
        {
            get { return !_done; }
        }

        /// <summary>
        /// Takes the value of a YieldResult; a request without a result type ends without one.
        /// </summary>
        protected virtual void SetResult(object value)
        {
        }

        private IEnumerator Drive()
        {
            while (true)
            {
                bool more;
                try
                {
                    more = _routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                if (!more)
                {
                    break;
                }

                object current = _routine.Current;
                ICloudYield ending = current as ICloudYield;
                if (ending == null)
                {
                    yield return current;
                    continue;
                }

                // Matched by value, so a plain MessageErrors ends a request whose error type is
                // MessageErrors?.
                try
                {
                    if (IsError(ending))
                    {
                        Error = (TError)ending.Value;
                    }
                    else
                    {
                        SetResult(ending.Value);
                    }
                }
                catch (InvalidCastException)
                {
                    Debug.LogError(string.Format("{0} cannot take the value {1} yielded by its routine.", GetType().Name, ending.Value));
                }
                break;
            }
            _done = true;
        }

        private static bool IsError(ICloudYield ending)
        {
            Type type = ending.GetType();
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(YieldError<>);
        }
    }
}
