// Stand-in for Unity's asset types (Material, Shader, Sprite, Texture2D, TextAsset, RuntimeAnimatorController): they hold what code sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        internal Shader() { }
        internal Shader(string name) { this.name = name; }
    }

    public class Material : Object
    {
        // Named properties as parallel lists (colours, floats and vectors all kept as Vector4) so that Instantiate copies them.
        readonly List<string> keys = new List<string>();
        readonly List<Vector4> values = new List<Vector4>();

        Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            keys.AddRange(source.keys); values.AddRange(source.values);
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Vector2 mainTextureOffset { get => GetVector("_MainTex_ST_Offset"); set => SetVector("_MainTex_ST_Offset", value); }

        public bool HasProperty(string name) => keys.Contains(name);
        public void SetVector(string name, Vector4 value) { int i = keys.IndexOf(name); if (i < 0) { keys.Add(name); values.Add(value); } else values[i] = value; }
        public Vector4 GetVector(string name) { int i = keys.IndexOf(name); return i < 0 ? Vector4.zero : values[i]; }
        public void SetColor(string name, Color value) => SetVector(name, value);
        public Color GetColor(string name) => HasProperty(name) ? (Color)GetVector(name) : (name == "_Color" ? Color.white : Color.clear);
        public void SetFloat(string name, float value) => SetVector(name, new Vector4(value, 0f));
        public float GetFloat(string name) => GetVector(name).x;
    }

    public sealed class Sprite : Object
    {
        internal Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
    }

    public class Texture2D : Object
    {
        Color32[] pixels;
        Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color32[width * height]; }
        public int width { get; private set; }
        public int height { get; private set; }
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public void SetPixels32(Color32[] colors) => pixels = (Color32[])colors.Clone();
        /// <summary>
        /// This body is empty, while Unity uploads the pixel data to the GPU here; GetPixels32
        /// already returns what SetPixels32 stored.
        /// </summary>
        public void Apply() { }
    }

    public class TextAsset : Object
    {
        TextAsset() { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    public class RuntimeAnimatorController : Object
    {
        internal RuntimeAnimatorController() { }
    }
}
