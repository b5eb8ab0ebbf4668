// Stand-in for Unity's renderers (Renderer, SpriteRenderer, LineRenderer, TrailRenderer, SpriteMask, SortingGroup) and WindZone: they hold values; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material shared;
        [System.NonSerialized] bool owned; // a copy made by Instantiate makes its own instance again
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material sharedMaterial { get => shared; set { shared = value; owned = false; } }
        // Reading material gives this renderer its own copy of the shared one, as the engine does.
        public Material material
        {
            get
            {
                if (!owned) { shared = shared != null ? new Material(shared) { name = shared.name + " (Instance)" } : new Material((Shader)null); owned = true; }
                return shared;
            }
            set { shared = value; owned = true; }
        }
        // Visible when enabled on an active object whose position lies in an enabled camera's view.
        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return false;
                foreach (var cam in Object.FindAll<Camera>())
                    if (cam.isActiveAndEnabled && cam.ViewRect().Contains((Vector2)transform.position)) return true;
                return false;
            }
        }
    }

    public enum SpriteDrawMode { Simple, Sliced, Tiled }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public int positionCount { get => positions.Length; set => System.Array.Resize(ref positions, System.Math.Max(0, value)); }
        public void SetPosition(int index, Vector3 position) { if ((uint)index < (uint)positions.Length) positions[index] = position; else Debug.LogError("LineRenderer.SetPosition index out of bounds!"); }
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class TrailRenderer : Renderer { }

    public class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class WindZone : Component
    {
        public float windMain { get; set; } = 1f;
    }
}

namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        public int sortingOrder { get; set; }
    }
}
