/*
 * Hosts the game inside the test process, so each test drives a PlayerSession through text
 * commands and reads back what it printed. Every start points GAME_DATA_DIR at the host's own
 * temporary folder. It then puts the game's static fields back to the values captured on the very
 * first start, runs an optional hook, and only then creates and starts the session. Restart quits
 * and repeats that start on the same folder, so saved data carries over while static state does
 * not. Static state and the environment variable are shared by the whole process, so tests in the
 * assembly run one at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Player;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Runs the game in this process as the Player does, each start on a fresh data folder, with the
    /// game's static state put back as a new process would have it.
    /// </summary>
    public sealed class GameHost : IDisposable
    {
        /// <summary>
        /// Filled once per process, on the first start, with every non-constant static field and
        /// the value it held right after its class constructor ran. It stays null until then, which
        /// is how ResetStatics tells the capture pass from a restore pass.
        /// </summary>
        private static List<KeyValuePair<FieldInfo, object>> _initialStatics;
        /// <summary>
        /// Maps each captured dictionary or list object to a shallow copy of its contents. It is
        /// keyed by reference, so two distinct collections that compare equal still get separate
        /// entries.
        /// </summary>
        private static readonly Dictionary<object, object> _initialContents = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);

        public readonly string DataDir;
        public readonly StringWriter Output = new StringWriter();
        public PlayerSession Session { get; private set; }
        private readonly Action _beforeStart;

        public GameHost(Action beforeStart = null)
        {
            _beforeStart = beforeStart;
            // The GUID in N format gives 32 hex digits, so each host gets a folder of its own.
            // Restart reuses it, which is what lets saved data survive a restart.
            DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            Start();
        }

        /// <summary>Starts the game from the Loading scene, as `dotnet run --project stubs/Player` does.</summary>
        public void Start()
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
            // The reset comes before the hook and the session. On the very first start it only
            // records the initial values and changes nothing.
            ResetStatics();
            // The hook runs after the reset, so whatever it puts into static state is not wiped
            // before the session starts.
            if (_beforeStart != null) _beforeStart();
            Session = new PlayerSession(Output);
            Session.Start();
        }

        /// <summary>Quits and starts again on the same data, as a restart of the Player does.</summary>
        public void Restart()
        {
            Session.Quit();
            Start();
        }

        /// <summary>Runs one Player command and returns what it printed.</summary>
        public string Run(string command)
        {
            // Output only ever grows, so its length before the command marks where this command's
            // text begins, and only the text after that point is returned.
            int before = Output.GetStringBuilder().Length;
            Session.Execute(command);
            return Output.ToString().Substring(before);
        }

        public string Show()
        {
            return Run("show");
        }

        public void Dispose()
        {
            // Quit runs first, so the session is done with the folder before it is removed. A
            // delete that fails with IOException is ignored and leaves the folder behind.
            Session.Quit();
            try
            {
                Directory.Delete(DataDir, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Returns the game assembly's types plus every closed generic base type defined in that
        /// assembly. Each closed form has statics of its own, and GetTypes returns only the open
        /// definition. Open definitions are skipped because their fields cannot be read. Example: a
        /// type deriving from B&lt;X&gt; also adds B&lt;X&gt;.
        /// </summary>
        private static IEnumerable<Type> StaticHolders()
        {
            HashSet<Type> types = new HashSet<Type>();
            foreach (Type t in typeof(CIGFirst).Assembly.GetTypes())
            {
                if (!t.IsGenericTypeDefinition) types.Add(t);
                for (Type b = t.BaseType; b != null; b = b.BaseType)
                {
                    if (b.IsGenericType && !b.ContainsGenericParameters && b.Assembly == t.Assembly) types.Add(b);
                }
            }
            return types;
        }

        /// <summary>Puts every static field of the game back to the value it had before the first start.</summary>
        private static void ResetStatics()
        {
            if (_initialStatics == null)
            {
                _initialStatics = new List<KeyValuePair<FieldInfo, object>>();
                foreach (Type t in StaticHolders())
                {
                    // Forces the class constructor to run now, so the captured values are the ones
                    // a fresh process would start with.
                    RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Constants have no storage to reset.
                        if (f.IsLiteral) continue;
                        object value = f.GetValue(null);
                        _initialStatics.Add(new KeyValuePair<FieldInfo, object>(f, value));
                        // Readonly fields can't be reassigned later, so the contents of every
                        // dictionary and list are copied here and restored in place.
                        if (value is IDictionary || value is IList) _initialContents[value] = Snapshot(value);
                    }
                }
                return;
            }
            foreach (KeyValuePair<FieldInfo, object> pair in _initialStatics)
            {
                object initial = pair.Value;
                // Contents go back into the original object first. This restores readonly
                // collections as well as any original collection the game emptied or filled.
                if (initial != null && _initialContents.ContainsKey(initial)) Restore(initial, _initialContents[initial]);
                // Readonly fields still hold the same object, whose contents were just restored.
                // All other fields are pointed back at the captured value, which undoes any
                // replacement.
                if (!pair.Key.IsInitOnly) pair.Key.SetValue(null, initial);
            }
        }

        /// <summary>
        /// This is a shallow copy: entries and items are kept by reference, so changes made inside
        /// them are not undone.
        /// </summary>
        private static object Snapshot(object collection)
        {
            IDictionary d = collection as IDictionary;
            if (d != null)
            {
                List<DictionaryEntry> entries = new List<DictionaryEntry>();
                foreach (DictionaryEntry e in d) entries.Add(e);
                return entries;
            }
            return new ArrayList((IList)collection);
        }

        private static void Restore(object collection, object snapshot)
        {
            IDictionary d = collection as IDictionary;
            if (d != null)
            {
                d.Clear();
                foreach (DictionaryEntry e in (List<DictionaryEntry>)snapshot) d[e.Key] = e.Value;
                return;
            }
            IList list = (IList)collection;
            // Fixed-size lists such as arrays can be neither cleared nor added to, so their
            // contents are left as the game left them.
            if (list.IsFixedSize) return;
            list.Clear();
            foreach (object item in (ArrayList)snapshot) list.Add(item);
        }
    }
}
