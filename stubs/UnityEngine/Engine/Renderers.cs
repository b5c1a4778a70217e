// Stand-in for Unity's world renderers and effects (SpriteRenderer, Renderer, ParticleSystem, AudioSource, Animator...): state only, nothing drawn or heard.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        internal override string Describe()
        {
            if (!enabled || sprite == null || color.a <= 0f)
                return null;
            Camera cam = Camera.main;
            if (cam == null)
                return "sprite " + sprite.name;
            Vector3 p = cam.WorldToScreenPoint(transform.position);
            return "sprite " + sprite.name + " at (" + Mathf.Round(p.x) + ", " + Mathf.Round(p.y) + ")";
        }
    }
}
