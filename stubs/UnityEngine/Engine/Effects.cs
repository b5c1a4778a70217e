// Stand-in for Unity's particle, sound, animation, collider, trail, mesh and immediate-mode GUI types: state only, nothing drawn or heard.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public bool loop = true;
        public float playbackSpeed = 1f;
        public float duration = 1f;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Play(bool withChildren)
        {
            Play();
        }

        public void Stop()
        {
            isPlaying = false;
        }

        /// <summary>
        /// Emits nothing; Unity adds that many particles.
        /// </summary>
        public void Emit(int count)
        {
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public float panStereo;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            // Stays true until Stop, as no clip ever ends here; Unity's turns false when a
            // non-looping clip finishes.
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public sealed class Animator : Behaviour
    {
        public void Play(string stateName)
        {
        }

        public void Rebind()
        {
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public sealed class PolygonCollider2D : Collider2D
    {
    }

    public sealed class TrailRenderer : Renderer
    {
    }

    public sealed class Mesh : Object
    {
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public sealed class GUIStyleState
    {
        public Color textColor;
    }

    public sealed class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
    }

    /// <summary>Immediate-mode GUI: nothing is drawn here.</summary>
    public static class GUI
    {
        public static void Box(Rect position, string text)
        {
        }

        public static void Label(Rect position, string text)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }
    }

    /// <summary>Reads a file:// address at once; the texture is a blank of the file's name, or Unity's 8 x 8 stand-in image when nothing was read.</summary>
    public sealed class WWW : CustomYieldInstruction
    {
        public WWW(string url)
        {
            // http and other remote addresses are read as file paths and so end in the error;
            // Unity's WWW downloads them.
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            if (System.IO.File.Exists(path))
            {
                text = System.IO.File.ReadAllText(path);
                texture = new Texture2D { name = System.IO.Path.GetFileNameWithoutExtension(path) };
            }
            else
            {
                error = "Couldn't open file " + path;
                texture = new Texture2D(8, 8);
            }
        }

        public string text { get; private set; } = string.Empty;
        public string error { get; private set; }
        public Texture2D texture { get; private set; }

        public override bool keepWaiting
        {
            get { return false; }
        }
    }
}
