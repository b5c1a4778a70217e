// Stand-in for Unity's asset types (TextAsset, Texture, Texture2D, Sprite, AudioClip, Material, Shader, Font): blank art with a size, text with its content.
using System.Collections.Generic;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string _text;

        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            _text = text;
        }

        public string text
        {
            get { return _text; }
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 64;
        public virtual int height { get; set; } = 64;
    }

    public class Texture2D : Texture
    {
        public Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Color GetPixel(int x, int y)
        {
            // Always clear; Unity gives the pixel's stored colour.
            return Color.clear;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public Sprite() : this(new Texture2D(), new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f), 100f)
        {
        }

        private Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            this.texture = texture;
            this.rect = rect;
            this.pivot = pivot;
            this.pixelsPerUnit = pixelsPerUnit;
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite(texture, rect, pivot, pixelsPerUnit) { name = texture != null ? texture.name : string.Empty };
        }
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip lasts 1 s unless set; Unity reads the clip's real length.
        /// </summary>
        public float length { get; set; } = 1f;
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Never null here; Unity's Shader.Find gives null for a name it doesn't know.
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            foreach (KeyValuePair<string, float> pair in source._floats)
                _floats[pair.Key] = pair.Value;
        }

        public Shader shader { get; set; }

        public float GetFloat(string propertyName)
        {
            return _floats.TryGetValue(propertyName, out float v) ? v : 0f;
        }

        public void SetFloat(string propertyName, float value)
        {
            _floats[propertyName] = value;
        }

        /// <summary>
        /// Ignores both arguments; Unity moves the texture's offset.
        /// </summary>
        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
        }
    }

    public class Font : Object
    {
    }
}
