/*
 * Marker values that a coroutine yields to end its CoTask with a result or an error. Every
 * scheduler conversion method throws, so these must be yielded only inside a coroutine run by
 * CoTask, which catches them before they reach a scheduler.
 */
using IXBERO.Core;
using System;
using UnityEngine;

namespace IXBERO.Scheduling {
    public class CoReturn : IYieldStatement {
        public object UnityYieldable() {
            throw new Exception("CoReturn cannot be used sa Yieldable in a scheduler. Should only be yieled in Coroutine used in CoTask.");
        }

        public object UnityYieldable(MonoBehaviour runner) {
            throw new Exception("CoReturn cannot be used sa Yieldable in a scheduler. Should only be yieled in Coroutine used in CoTask.");
        }

        public object IXBEROYieldable() {
            throw new Exception("CoReturn cannot be used sa Yieldable in a scheduler. Should only be yieled in Coroutine used in CoTask.");
        }

        /// <summary>
        /// The type argument is inferred from the value, so CoReturn.Result(5) gives
        /// CoResult&lt;int&gt;, which only a CoTask whose TResult is int accepts.
        /// </summary>
        public static CoError<T> Error<T>(T value) {
            return new CoError<T>(value);
        }

        public static CoResult<T> Result<T>(T value) {
            return new CoResult<T>(value);
        }
    }

    public class CoError<T> : CoReturn {
        public T Value { get; private set; }

        public CoError(T value) {
            Value = value;
        }
    }

    public class CoResult<T> : CoReturn {
        public T Value { get; private set; }

        public CoResult(T value) {
            Value = value;
        }
    }
}
