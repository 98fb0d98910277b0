// Stand-in for the Unity engine: sorting layers. "Default" is layer 0; any other name becomes a layer,
// drawn above the ones before it, the first time it is named.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct SortingLayer
    {
        private static readonly List<string> _names = new List<string> { "Default" };

        private readonly int _index;

        private SortingLayer(int index)
        {
            _index = index;
        }

        public int id
        {
            get { return _index; }
        }

        public string name
        {
            get { return _names[_index]; }
        }

        public int value
        {
            get { return _index; }
        }

        public static SortingLayer[] layers
        {
            get
            {
                SortingLayer[] result = new SortingLayer[_names.Count];
                for (int i = 0; i < result.Length; i++) result[i] = new SortingLayer(i);
                return result;
            }
        }

        /// <summary>
        /// An unknown name is added here as a new layer, while Unity defines layers only in the
        /// project settings.
        /// </summary>
        public static int NameToID(string name)
        {
            int index = _names.IndexOf(name);
            if (index < 0)
            {
                _names.Add(name);
                index = _names.Count - 1;
            }
            return index;
        }

        public static string IDToName(int id)
        {
            return id >= 0 && id < _names.Count ? _names[id] : null;
        }

        public static int GetLayerValueFromID(int id)
        {
            return id >= 0 && id < _names.Count ? id : 0;
        }

        public static int GetLayerValueFromName(string name)
        {
            int index = _names.IndexOf(name);
            return index < 0 ? 0 : index;
        }
    }
}
