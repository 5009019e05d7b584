// Stand-in for the Unity engine: Renderer, MeshRenderer, SpriteRenderer, Material, CanvasRenderer, CanvasGroup, and the assets Sprite, Texture2D, TextAsset.
namespace UnityEngine
{
    public class Material : Object
    {
        [SerializeField] Color m_Color = Color.white;
        /// <summary>Stand-in convenience: a blank material (name through Object.name).</summary>
        public Material() { }
        public Material(Material source) { if (source != null) { m_Color = source.m_Color; name = source.name; } }
        public Color color { get => m_Color; set => m_Color = value; }
    }

    public class Sprite : Object
    {
        /// <summary>Stand-in convenience: a blank placeholder sprite (name through Object.name).</summary>
        public Sprite() { }
    }

    public class Texture2D : Object
    {
        /// <summary>Stand-in convenience: a blank placeholder texture (name through Object.name).</summary>
        public Texture2D() { }
    }

    public class TextAsset : Object
    {
        string m_Text = "";
        public TextAsset() { }
        internal TextAsset(string text) { m_Text = text ?? ""; }
        public string text => m_Text;
        public override string ToString() { return m_Text; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        bool m_Instanced;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        /// <summary>Like Unity, the first read gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (!m_Instanced && m_Material != null) { m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" }; m_Instanced = true; }
                return m_Material;
            }
            set { m_Material = value; m_Instanced = false; }
        }
    }

    /// <summary>Not used by src; the host puts it on the board's gems.</summary>
    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
    }

    public sealed class CanvasRenderer : Component { }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_BlocksRaycasts = true;
        [SerializeField] bool m_Interactable = true;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    }
}
