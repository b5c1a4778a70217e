// Stand-in's own: the `screen` command's text, what a person would see of the active objects in place of the window.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    internal static class ScreenText
    {
        internal static string Describe(GameObject root, string name)
        {
            var sb = new StringBuilder();
            if (root == null && name.Length > 0)
                return "screen: nothing named " + name + "\n";
            IEnumerable<GameObject> roots = root != null ? new[] { root } : EngineLoop.Roots();
            foreach (GameObject go in roots)
                Write(go, 0, sb);
            return sb.ToString();
        }

        /// <summary>Whether `screen` shows the object: it and its parents are not hidden, and it or something under it shows.</summary>
        internal static bool Shows(GameObject go)
        {
            for (Transform t = go.transform.parent; t != null; t = t.parent)
            {
                if (Hidden(t.gameObject))
                    return false;
            }
            return Write(go, 0, new StringBuilder());
        }

        /// <summary>Writes the object if it or something under it shows; returns whether it did.</summary>
        private static bool Write(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeInHierarchy || Hidden(go))
                return false;
            var own = new StringBuilder();
            foreach (Component c in go._components.ToArray())
            {
                if (c._destroyed)
                    continue;
                string d = c.Describe();
                if (d != null)
                    own.Append(' ').Append(d);
            }
            var below = new StringBuilder();
            foreach (Transform child in go.transform._children.ToArray())
                Write(child.gameObject, depth + 1, below);
            if (own.Length == 0 && below.Length == 0)
                return false;
            sb.Append(' ', depth * 2).Append(go.name).Append(own).Append('\n').Append(below);
            return true;
        }

        private static bool Hidden(GameObject go)
        {
            CanvasGroup g = go._components.OfType<CanvasGroup>().FirstOrDefault();
            if (g != null && g.enabled && g.alpha <= 0.01f)
                return true;
            Vector3 s = go.transform.localScale;
            if (Mathf.Abs(s.x) <= 0.01f || Mathf.Abs(s.y) <= 0.01f)
                return true;
            if (go.transform is RectTransform r)
            {
                Vector3 p = go.transform.position - go.transform.root.position;
                if (Mathf.Abs(p.x) >= Screen.width || Mathf.Abs(p.y) >= Screen.height)
                    return true;
                for (Transform t = r.parent; t != null; t = t.parent)
                {
                    if (t is RectTransform mask && t.gameObject._components.OfType<UI.RectMask2D>().Any(m => m.enabled) && Outside(r, mask))
                        return true;
                }
            }
            return false;
        }

        /// <summary>Whether the element lies wholly outside the mask's rect.</summary>
        private static bool Outside(RectTransform r, RectTransform mask)
        {
            Rect a = WorldRect(r);
            Rect b = WorldRect(mask);
            return a.xMax <= b.x || a.x >= b.xMax || a.yMax <= b.y || a.y >= b.yMax;
        }

        private static Rect WorldRect(RectTransform r)
        {
            Vector3 s = r.lossyScale;
            Rect local = r.rect;
            return new Rect(r.position.x + local.x * s.x, r.position.y + local.y * s.y, local.width * s.x, local.height * s.y);
        }
    }
}
