/*
 * Replaces MultiplatformManager's native bindings, through reflection on its NativeBindings
 * property, with a DispatchProxy that adds each call's method name and arguments to a caller-owned
 * list and then forwards the call to the bindings that were installed before. Install must run
 * after the manager has its bindings, because it wraps whatever is there at that moment.
 */
using System.Collections.Generic;
using System.Reflection;
using LanvoRix;

namespace Game.Tests
{
    /// <summary>Native bindings that pass every call on to the game's own and note its name and arguments.</summary>
    public class RecordingBindings : DispatchProxy
    {
        private INativeBindings _inner;
        private List<string> _calls;

        public static void Install(List<string> calls)
        {
            MultiplatformManager manager = Singleton<MultiplatformManager>.Instance;
            INativeBindings proxy = Create<INativeBindings, RecordingBindings>();
            RecordingBindings recorder = (RecordingBindings)(object)proxy;
            recorder._inner = manager.NativeBindings;
            recorder._calls = calls;
            typeof(MultiplatformManager).GetProperty("NativeBindings").SetValue(manager, proxy);
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            // Arguments are joined with spaces and Trim removes the trailing space when a call has
            // no arguments.
            _calls.Add((targetMethod.Name + " " + string.Join(" ", args ?? new object[0])).Trim());
            return targetMethod.Invoke(_inner, args);
        }
    }
}
