/*
 * Each instance tags its wait target with a YieldType chosen by the static On overload or by
 * NextFrame, and both conversion methods branch on that tag. UnityYieldable turns the target into
 * something Unity's coroutine runner accepts and starts enumerators on a runner, while
 * IXBEROYieldable returns the stored object itself.
 */
using IXBERO.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace IXBERO.Scheduling {

    /// <summary>
    /// Wraps a single thing to wait on and converts it for either the Unity scheduler or the
    /// IXBERO scheduler.
    /// </summary>
    public class CoYield : IYieldStatement {
        /// <summary>
        /// NullYield stores no object and falls into the default branches of both conversions,
        /// which return null.
        /// </summary>
        protected enum YieldType {
            Enumerator, 
            WWW,
            UnityYield,
            IXBEROYield,
            NullYield
        }

        /// <summary>
        /// Outside NullYield, this is null only when null was passed to an On overload; it is
        /// stored as is, and the conversion then throws.
        /// </summary>
        private object _yieldable = null;
        private YieldType _type = YieldType.NullYield;

        protected CoYield() {
            _type = YieldType.NullYield;
        }

        protected CoYield(YieldType type, object yieldable) {
            _type = type;
            _yieldable = yieldable;
        }

        public static IYieldStatement On(WWW www) {
            return new CoYield(YieldType.WWW, www);
        }

        /// <summary>
        /// A double goes to the IXBERO scheduler, while the float overload builds a
        /// WaitForSeconds. So On(1.0) and On(1.0f) behave differently.
        /// </summary>
        public static IYieldStatement On(double ixberoYield) {
            return new CoYield(YieldType.IXBEROYield, ixberoYield);
        }

        /// <summary>
        /// A new WaitForSeconds is built per call, so On(0.5f) waits half a second of scaled game
        /// time under Unity.
        /// </summary>
        public static IYieldStatement On(float waitSeconds) {
            return new CoYield(YieldType.UnityYield, new WaitForSeconds(waitSeconds));
        }

        public static IYieldStatement On(YieldInstruction unityYield) {
            return new CoYield(YieldType.UnityYield, unityYield);
        }

        /// <summary>
        /// The enumerator is stored unstarted; under Unity it runs only when a runner is given at
        /// conversion.
        /// </summary>
        public static IYieldStatement On(IEnumerator busyEnumerator) {
            return new CoYield(YieldType.Enumerator, busyEnumerator);
        }

        /// <summary>
        /// Under Unity the resulting null resumes the coroutine on the next frame.
        /// </summary>
        public static IYieldStatement NextFrame() {
            return new CoYield();
        }

        /// <summary>
        /// With a runner, an Enumerator becomes a nested coroutine started on that runner, so a
        /// Unity coroutine yielding the result waits until it finishes. The parameterless overload
        /// passes null and so throws for this type.
        /// </summary>
        public object UnityYieldable(MonoBehaviour runner) {
            switch (_type) {
                case YieldType.Enumerator:
                    if (runner == null) {
                        Debug.LogError("Error! Cannot use busy IEnumerator a unity yield statement!");
                        throw new Exception("Error! Cannot use busy IEnumerator a unity yield statement!");
                    }
                    var enumerator = _yieldable as IEnumerator;
                    if (enumerator == null) {
                        Debug.LogError("Busy IEnumerator was null. This is unexpected!");
                        throw new Exception("Busy IEnumerator was null. This is unexpected!");
                    }
                    return runner.StartCoroutine(enumerator);
                case YieldType.WWW:
                case YieldType.UnityYield:
                    if (_yieldable == null) {
                        Debug.LogError("A unity yield object was null. This is unexpected!");
                        throw new Exception("A unity yield object was null. This is unexpected!");
                    }
                    // Unity's coroutine runner already understands WWW and YieldInstruction
                    // objects, so they are returned untouched.
                    return _yieldable;
                case YieldType.IXBEROYield:
                    // Returning null means Unity waits only one frame instead of the requested
                    // IXBERO wait.
                    Debug.LogWarning("A IXBERO yield instruction is being passed to the Unity Scheduler. You probably don't want this!");
                    return null;
                default:
                    return null;
            }
        }

        public object UnityYieldable() {
            return UnityYieldable(null);
        }

        /// <summary>
        /// No runner is involved here, so enumerators work on this path without a MonoBehaviour.
        /// </summary>
        public object IXBEROYieldable() {
            switch (_type) {
                case YieldType.Enumerator:
                    // The IXBERO scheduler gets the enumerator itself rather than a started
                    // coroutine.
                    if (!(_yieldable is IEnumerator)) {
                        Debug.LogError("Busy IEnumerator was null. This is unexpected!");
                        throw new Exception("Busy IEnumerator was null. This is unexpected!");
                    }
                    return _yieldable;
                case YieldType.WWW:
                case YieldType.UnityYield:
                // Unlike the Unity path, IXBERO yields are passed through here.
                case YieldType.IXBEROYield:
                    // A double from On(double) is boxed and never null, so this check only fails
                    // for a null WWW or YieldInstruction.
                    if (_yieldable == null) {
                        Debug.LogError("A yield object was null. This is unexpected!");
                        throw new Exception("A yield object was null. This is unexpected!");
                    }
                    return _yieldable;
                default:
                    return null;
            }
        }
    }
}
