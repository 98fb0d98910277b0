// Stand-in for the Unity engine: materials and shaders as named placeholders that keep the properties set on them.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

        private Shader() { }

        /// <summary>Returns the shader of that name, the same object on every call.</summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!_shaders.TryGetValue(name, out shader))
            {
                shader = new Shader();
                shader.name = name;
                _shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        private const string MainTexture = "_MainTex";
        private const string MainColor = "_Color";

        [SerializeField] private Shader _shader;
        private Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        private Dictionary<string, float> _floats = new Dictionary<string, float>();
        private Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        private Material() { }

        public Material(Shader shader)
        {
            _shader = shader;
            name = shader == null ? "" : shader.name;
        }

        /// <summary>A copy of the source material with its shader and properties.</summary>
        public Material(Material source)
        {
            name = source.name;
            _shader = source._shader;
            _textures = new Dictionary<string, Texture>(source._textures);
            _floats = new Dictionary<string, float>(source._floats);
            _colors = new Dictionary<string, Color>(source._colors);
        }

        public Shader shader
        {
            get { return _shader; }
            set { _shader = value; }
        }

        public Texture mainTexture
        {
            get { return GetTexture(MainTexture); }
            set { SetTexture(MainTexture, value); }
        }

        public Color color
        {
            get { return GetColor(MainColor); }
            set { SetColor(MainColor, value); }
        }

        public void SetTexture(string propertyName, Texture value)
        {
            _textures[propertyName] = value;
        }

        public Texture GetTexture(string propertyName)
        {
            Texture value;
            return _textures.TryGetValue(propertyName, out value) ? value : null;
        }

        public void SetFloat(string propertyName, float value)
        {
            _floats[propertyName] = value;
        }

        public float GetFloat(string propertyName)
        {
            float value;
            return _floats.TryGetValue(propertyName, out value) ? value : 0f;
        }

        public void SetColor(string propertyName, Color value)
        {
            _colors[propertyName] = value;
        }

        public Color GetColor(string propertyName)
        {
            Color value;
            return _colors.TryGetValue(propertyName, out value) ? value : Color.white;
        }
    }
}
