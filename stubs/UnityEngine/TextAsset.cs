// Stand-in for the Unity engine: a text asset, made in code or read from the Data folder by Resources.Load.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        [SerializeField] private byte[] _bytes = new byte[0];

        public TextAsset() { }

        public TextAsset(string text)
        {
            _bytes = Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            _bytes = bytes;
        }

        /// <summary>The contents read as UTF-8, without a byte order mark.</summary>
        public string text
        {
            get
            {
                int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
            }
        }

        public byte[] bytes
        {
            get { return (byte[])_bytes.Clone(); }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
