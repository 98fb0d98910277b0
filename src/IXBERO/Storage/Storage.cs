/*
 * Keeps one tree of values per StorageLifecycle in memory and persists each tree to its own JSON
 * file. Get creates a store on first request by loading its file, and the store then stays in a
 * static map for the rest of the process. Callers change Root or its sub-dictionaries in place,
 * and nothing is written until SaveAll or NewGame. Writing walks the tree through WriteEntries and
 * WriteValue, tagging every value with its type. Reading reverses this through ReadEntries and
 * ReadValue, rebuilding IStorable objects through FindType and reflection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

namespace IXBERO.Storage
{
    /// <summary>
    /// One persistent value tree per StorageLifecycle, kept in a file under
    /// Application.persistentDataPath. A store is read on its first Get and written by SaveAll.
    ///
    /// Values keep their exact types across a save: int, long, double, float, bool, string, null,
    /// List&lt;object&gt;, Dictionary&lt;string, object&gt; and IStorable objects. Each value is written as
    /// a tagged JSON object, e.g. {"t":"int","v":3}; an IStorable is written as
    /// {"t":"obj","type":"Namespace.Class+Nested, Assembly","v":{...ToStorage()...}}.
    /// </summary>
    public class Storage
    {
        /// <summary>
        /// Formatted with the lifecycle enum's name, so each lifecycle has its own file.
        /// </summary>
        private const string FileNameFormat = "Storage_{0}.json";

        private const string TagKey = "t";
        private const string ValueKey = "v";
        private const string TypeKey = "type";

        private const string NullTag = "null";
        private const string IntTag = "int";
        private const string LongTag = "long";
        private const string DoubleTag = "double";
        private const string FloatTag = "float";
        private const string BoolTag = "bool";
        private const string StringTag = "string";
        private const string ListTag = "list";
        private const string DictionaryTag = "dict";
        private const string StorableTag = "obj";

        /// <summary>
        /// Returned by ReadValue for an IStorable that cannot be rebuilt; such entries are dropped.
        /// </summary>
        private static readonly object Unreadable = new object();

        /// <summary>
        /// One store per lifecycle for the whole process, filled only by Get. SaveAll writes only
        /// what is here, so the files of lifecycles never fetched are left untouched.
        /// </summary>
        private static readonly Dictionary<StorageLifecycle, Storage> _storages = new Dictionary<StorageLifecycle, Storage>();

        /// <summary>
        /// Maps StorableAlias names to types. It stays null until the first lookup that misses both
        /// name searches, and is then built once and reused.
        /// </summary>
        private static Dictionary<string, Type> _aliases;

        private readonly StorageLifecycle _lifecycle;
        private readonly Dictionary<string, object> _root;

        /// <summary>
        /// Private, so only Get creates stores, pairing each with the tree its file gave.
        /// </summary>
        private Storage(StorageLifecycle lifecycle, Dictionary<string, object> root)
        {
            _lifecycle = lifecycle;
            _root = root;
        }

        public Dictionary<string, object> Root
        {
            get { return _root; }
        }

        /// <summary>
        /// Returns the dictionary stored under the key in Root, storing a new empty one when the key
        /// is missing or holds another type.
        /// </summary>
        public Dictionary<string, object> GetDictionary(string key)
        {
            object value;
            if (_root.TryGetValue(key, out value) && value is Dictionary<string, object>)
            {
                return (Dictionary<string, object>)value;
            }

            // value is null both when the key is missing and when it holds null, so only a value
            // of another type is logged. For example, an int 5 under "GameStats" is replaced by an
            // empty dictionary and lost.
            if (value != null)
            {
                Debug.LogWarning(string.Format("Storage {0}: replacing the {1} under '{2}' with a dictionary.", _lifecycle, value.GetType().Name, key));
            }

            var dictionary = new Dictionary<string, object>();
            // Placed in Root at once, so changes made to the returned dictionary are saved with
            // the store.
            _root[key] = dictionary;
            return dictionary;
        }

        #region Static

        /// <summary>
        /// Returns the store of the lifecycle, reading its file on the first call.
        /// </summary>
        public static Storage Get(StorageLifecycle lifecycle)
        {
            Storage storage;
            // The file is read only on the first call; later calls return the same object, also
            // after NewGame.
            if (!_storages.TryGetValue(lifecycle, out storage))
            {
                storage = new Storage(lifecycle, Load(lifecycle));
                _storages[lifecycle] = storage;
            }
            return storage;
        }

        /// <summary>
        /// Writes every store that has been read.
        /// </summary>
        public static void SaveAll()
        {
            foreach (Storage storage in _storages.Values)
            {
                // Each store writes its own file; a failure is logged inside Save and the loop
                // goes on to the next store.
                storage.Save();
            }
        }

        /// <summary>
        /// Called when the app returns from the background. No store is kept per session, so the
        /// stored values simply carry on.
        /// </summary>
        public static void NewSession()
        {
        }

        /// <summary>
        /// Empties the Game store (the city) and writes it at once. Player and Forever values, such
        /// as the account and the data version, are kept.
        /// </summary>
        public static void NewGame()
        {
            Storage game = Get(StorageLifecycle.Game);
            // Clears Root in place, so the same Storage object stays in the map. Dictionaries
            // fetched earlier through GetDictionary are no longer in the tree and are not saved
            // with it.
            game.Root.Clear();
            game.Save();
        }

        /// <summary>
        /// Deep copy of a stored value: lists and dictionaries are copied item by item, an IStorable
        /// is rebuilt from a copy of its ToStorage(). Immutable values are returned as they are.
        /// </summary>
        public static object CloneObject(object value)
        {
            // Matches only List<object>; a list of another element type falls through and is
            // returned as the same reference.
            if (value is List<object>)
            {
                var source = (List<object>)value;
                var list = new List<object>(source.Count);
                foreach (object item in source)
                {
                    list.Add(CloneObject(item));
                }
                return list;
            }

            if (value is Dictionary<string, object>)
            {
                return CloneEntries((Dictionary<string, object>)value);
            }

            if (value is IStorable)
            {
                // Needs a parameterless constructor, public or not; without one CreateInstance
                // throws, and here the exception reaches the caller.
                var clone = (IStorable)Activator.CreateInstance(value.GetType(), true);
                // The ToStorage entries are deep-copied before FromStorage, so the clone shares no
                // list or dictionary with the original.
                clone.FromStorage(CloneEntries(((IStorable)value).ToStorage()));
                return clone;
            }

            return value;
        }

        /// <summary>
        /// Takes IDictionary so it accepts both stored dictionaries and ToStorage() results; the
        /// copy is always a Dictionary&lt;string, object&gt;.
        /// </summary>
        private static Dictionary<string, object> CloneEntries(IDictionary<string, object> source)
        {
            var dictionary = new Dictionary<string, object>(source.Count);
            foreach (KeyValuePair<string, object> pair in source)
            {
                dictionary[pair.Key] = CloneObject(pair.Value);
            }
            return dictionary;
        }

        private static string GetFilePath(StorageLifecycle lifecycle)
        {
            // For example, the Game lifecycle maps to Storage_Game.json in Unity's persistent data
            // folder.
            return Path.Combine(Application.persistentDataPath, string.Format(FileNameFormat, lifecycle));
        }

        #endregion

        #region Writing

        /// <summary>
        /// Writes to a temporary file and then moves it over the old one, so an interrupted save
        /// leaves the previous file whole.
        /// </summary>
        private void Save()
        {
            string path = GetFilePath(_lifecycle);
            // The temporary file sits in the same directory as the target.
            string tempPath = path + ".tmp";

            try
            {
                using (FileStream stream = File.Create(tempPath))
                using (var writer = new Utf8JsonWriter(stream))
                {
                    // The using blocks close before the move, so all JSON is flushed into the
                    // temporary file before it replaces the old one.
                    WriteEntries(writer, _root);
                }
                // Overwrites the old file. If anything before this throws, the old file stays as
                // it was and the .tmp file may remain.
                File.Move(tempPath, path, true);
            }
            catch (Exception exception)
            {
                // Failures are logged and not rethrown, so callers of Save, SaveAll and NewGame
                // never see them.
                Debug.LogError(string.Format("Storage {0}: unable to save {1}.", _lifecycle, path));
                Debug.LogException(exception);
            }
        }

        /// <summary>
        /// Keys are written in the dictionary's enumeration order, and each value goes through
        /// WriteValue as its own tagged object.
        /// </summary>
        private static void WriteEntries(Utf8JsonWriter writer, IDictionary<string, object> dictionary)
        {
            writer.WriteStartObject();
            foreach (KeyValuePair<string, object> pair in dictionary)
            {
                writer.WritePropertyName(pair.Key);
                WriteValue(writer, pair.Value);
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, object value)
        {
            // Every value, null included, becomes an object with a "t" property, so ReadValue can
            // always read the tag first.
            writer.WriteStartObject();

            if (value == null)
            {
                writer.WriteString(TagKey, NullTag);
            }
            else if (value is int)
            {
                writer.WriteString(TagKey, IntTag);
                writer.WriteNumber(ValueKey, (int)value);
            }
            else if (value is long)
            {
                writer.WriteString(TagKey, LongTag);
                writer.WriteNumber(ValueKey, (long)value);
            }
            else if (value is double)
            {
                writer.WriteString(TagKey, DoubleTag);
                double number = (double)value;
                // JSON has no NaN or infinity, so those are written as text.
                if (double.IsFinite(number))
                {
                    writer.WriteNumber(ValueKey, number);
                }
                else
                {
                    // For example, NaN is written as the string "NaN"; ReadValue sees a string and
                    // parses it back with the same culture.
                    writer.WriteString(ValueKey, number.ToString(CultureInfo.InvariantCulture));
                }
            }
            else if (value is float)
            {
                writer.WriteString(TagKey, FloatTag);
                float number = (float)value;
                if (float.IsFinite(number))
                {
                    writer.WriteNumber(ValueKey, number);
                }
                else
                {
                    writer.WriteString(ValueKey, number.ToString(CultureInfo.InvariantCulture));
                }
            }
            else if (value is bool)
            {
                writer.WriteString(TagKey, BoolTag);
                writer.WriteBoolean(ValueKey, (bool)value);
            }
            else if (value is string)
            {
                writer.WriteString(TagKey, StringTag);
                writer.WriteString(ValueKey, (string)value);
            }
            else if (value is List<object>)
            {
                writer.WriteString(TagKey, ListTag);
                writer.WriteStartArray(ValueKey);
                foreach (object item in (List<object>)value)
                {
                    WriteValue(writer, item);
                }
                writer.WriteEndArray();
            }
            else if (value is Dictionary<string, object>)
            {
                writer.WriteString(TagKey, DictionaryTag);
                writer.WritePropertyName(ValueKey);
                WriteEntries(writer, (Dictionary<string, object>)value);
            }
            else if (value is IStorable)
            {
                Type type = value.GetType();
                writer.WriteString(TagKey, StorableTag);
                // The full name uses '+' for nested types and carries only the assembly's simple
                // name, e.g. "A.B+C, Game"; FindType resolves it on load.
                writer.WriteString(TypeKey, type.FullName + ", " + type.Assembly.GetName().Name);
                writer.WritePropertyName(ValueKey);
                // Each entry returned by ToStorage goes through WriteValue, so it must itself be
                // one of the storable kinds.
                WriteEntries(writer, ((IStorable)value).ToStorage());
            }
            else
            {
                // Reached by any other type, including typed collections such as List<string> or
                // Dictionary<string, int> and numbers such as short or decimal. The value is read
                // back as null on the next load.
                Debug.LogError(string.Format("Storage cannot save a value of type {0}; it is saved as null.", value.GetType().FullName));
                writer.WriteString(TagKey, NullTag);
            }

            writer.WriteEndObject();
        }

        #endregion

        #region Reading

        /// <summary>
        /// Reads the lifecycle's file; a missing or unreadable file gives an empty store.
        /// </summary>
        private static Dictionary<string, object> Load(StorageLifecycle lifecycle)
        {
            string path = GetFilePath(lifecycle);
            // A missing file is the normal first run and gives an empty store without logging.
            if (!File.Exists(path))
            {
                return new Dictionary<string, object>();
            }

            try
            {
                using (FileStream stream = File.OpenRead(path))
                using (JsonDocument document = JsonDocument.Parse(stream))
                {
                    // The tree is fully converted to plain objects before the JsonDocument is
                    // disposed, since its JsonElements do not outlive it.
                    return ReadEntries(document.RootElement);
                }
            }
            catch (Exception exception)
            {
                Debug.LogError(string.Format("Storage {0}: unable to read {1}; starting empty.", lifecycle, path));
                Debug.LogException(exception);
                // Any error, such as an unknown tag or malformed JSON, discards the whole file's
                // contents. The next save then overwrites the file with whatever the store holds.
                return new Dictionary<string, object>();
            }
        }

        private static Dictionary<string, object> ReadEntries(JsonElement element)
        {
            var dictionary = new Dictionary<string, object>();
            // EnumerateObject throws on anything but a JSON object, which ends the whole load.
            foreach (JsonProperty property in element.EnumerateObject())
            {
                object value = ReadValue(property.Value);
                // Entries whose IStorable could not be rebuilt are left out rather than stored as
                // null.
                if (value != Unreadable)
                {
                    dictionary[property.Name] = value;
                }
            }
            return dictionary;
        }

        private static object ReadValue(JsonElement element)
        {
            // GetProperty throws when "t" is missing, failing the whole load.
            string tag = element.GetProperty(TagKey).GetString();
            JsonElement value;
            // "v" is optional because null values have none. When it is absent, value stays
            // default, and reading it for any other tag throws.
            element.TryGetProperty(ValueKey, out value);

            switch (tag)
            {
                case NullTag:
                    return null;
                case IntTag:
                    // GetInt32 throws if the number is not an integer within int range.
                    return value.GetInt32();
                case LongTag:
                    return value.GetInt64();
                case DoubleTag:
                    if (value.ValueKind == JsonValueKind.String)
                    {
                        return double.Parse(value.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture);
                    }
                    return value.GetDouble();
                case FloatTag:
                    if (value.ValueKind == JsonValueKind.String)
                    {
                        return float.Parse(value.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture);
                    }
                    return value.GetSingle();
                case BoolTag:
                    return value.GetBoolean();
                case StringTag:
                    return value.GetString();
                case ListTag:
                    // Unreadable IStorable items are skipped, so the list can come back shorter,
                    // with later items moved up.
                    var list = new List<object>(value.GetArrayLength());
                    foreach (JsonElement item in value.EnumerateArray())
                    {
                        object itemValue = ReadValue(item);
                        if (itemValue != Unreadable)
                        {
                            list.Add(itemValue);
                        }
                    }
                    return list;
                case DictionaryTag:
                    return ReadEntries(value);
                case StorableTag:
                    // The entries are read first, so storables nested inside are rebuilt before
                    // this one's FromStorage runs.
                    return ReadStorable(element.GetProperty(TypeKey).GetString(), ReadEntries(value));
                default:
                    // An unknown tag throws, and Load then discards the whole file. By contrast,
                    // an unknown storable type drops only its own entry.
                    throw new FormatException("Unknown stored value tag '" + tag + "'.");
            }
        }

        /// <summary>
        /// Rebuilds an IStorable with its parameterless constructor (public or not) and FromStorage.
        /// </summary>
        private static object ReadStorable(string typeName, Dictionary<string, object> values)
        {
            Type type = FindType(typeName);
            // A type that is found by name but does not implement IStorable is refused as well.
            if (type == null || !typeof(IStorable).IsAssignableFrom(type))
            {
                Debug.LogError(string.Format("Storage: no storable type '{0}'; the value is dropped.", typeName));
                return Unreadable;
            }

            try
            {
                // An exception from the constructor or from FromStorage drops just this value.
                var storable = (IStorable)Activator.CreateInstance(type, true);
                storable.FromStorage(values);
                return storable;
            }
            catch (Exception exception)
            {
                Debug.LogError(string.Format("Storage: unable to rebuild a {0}; the value is dropped.", typeName));
                Debug.LogException(exception);
                return Unreadable;
            }
        }

        /// <summary>
        /// Looks a stored type up by its assembly-qualified name, then by its full name in any loaded
        /// assembly, then among the StorableAlias names.
        /// </summary>
        private static Type FindType(string typeName)
        {
            // Resolves the stored "Full.Name, Assembly" form when that assembly can be found.
            Type type = Type.GetType(typeName, false);
            if (type != null)
            {
                return type;
            }

            // Falls back to the bare full name, so a matching type in any loaded assembly is
            // accepted even if the assembly name differs.
            string fullName = StripAssemblyName(typeName);
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly assembly in assemblies)
            {
                type = assembly.GetType(fullName, false);
                if (type != null)
                {
                    return type;
                }
            }

            // Built once from the assemblies loaded at this moment, then cached in _aliases.
            if (_aliases == null)
            {
                _aliases = new Dictionary<string, Type>();
                foreach (Assembly assembly in assemblies)
                {
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException exception)
                    {
                        // Some types failed to load. The ones that did load are still scanned, and
                        // the failed slots are null.
                        types = exception.Types;
                    }

                    foreach (Type candidate in types)
                    {
                        if (candidate == null)
                        {
                            continue;
                        }
                        // Only attributes placed directly on the type count, since inherit is
                        // false. A later type with the same alias replaces an earlier one.
                        foreach (StorableAlias alias in candidate.GetCustomAttributes(typeof(StorableAlias), false))
                        {
                            _aliases[alias.FullName] = candidate;
                        }
                    }
                }
            }

            // Tries the name exactly as stored, then without its assembly part.
            if (_aliases.TryGetValue(typeName, out type) || _aliases.TryGetValue(fullName, out type))
            {
                return type;
            }
            return null;
        }

        /// <summary>
        /// "A.B+C, Game" gives "A.B+C"; commas inside generic arguments' brackets are kept.
        /// </summary>
        private static string StripAssemblyName(string typeName)
        {
            // depth counts open square brackets, so only a comma outside all brackets ends the
            // type name. For example, "List`1[[A.B, Game]], Lib" gives "List`1[[A.B, Game]]".
            int depth = 0;
            for (int i = 0; i < typeName.Length; i++)
            {
                char c = typeName[i];
                if (c == '[')
                {
                    depth++;
                }
                else if (c == ']')
                {
                    depth--;
                }
                else if (c == ',' && depth == 0)
                {
                    return typeName.Substring(0, i).Trim();
                }
            }
            // With no top-level comma the name had no assembly part, so it is only trimmed.
            return typeName.Trim();
        }

        #endregion
    }
}
