// Stand-in for UnityEngine's audio, particle, light, renderer, LOD, canvas and texture types (Unity
// engine), plain: they hold their state (playing or not, enabled, shadows, LOD levels, sizes) and
// render or play nothing.
namespace UnityEngine
{
    /// <summary>
    /// These components render and play nothing; they only keep state. AudioSource.isPlaying turns
    /// false on its own once a non-looping clip's length has passed in game time. ParticleSystem
    /// play state spreads to child systems. LODGroup copies its LOD array both in and out, so
    /// editing a returned array changes nothing until SetLODs.
    /// </summary>
    public class AudioClip : Object
    {
        /// <summary>Seconds; 0 means the clip never ends on its own.</summary>
        public float length { get; set; }
    }

    /// <summary>Plays from Play until Stop/Pause, until disabled, or until a non-looping clip's length has passed.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool playOnAwake = true;
        public bool loop;
        public float volume = 1f;
        public float pitch = 1f;
        private bool playing;
        private double endsAt;

        public bool isPlaying
        {
            get { return playing && (loop || clip == null || clip.length <= 0f || Time.timeAsDouble < endsAt); }
        }

        /// <summary>Only on an enabled source of an active object in a loaded scene.</summary>
        public void Play()
        {
            if (enabled && gameObject.activeInHierarchy && EngineLoop.IsLive(gameObject))
            {
                playing = true;
                endsAt = Time.timeAsDouble + (clip != null ? clip.length : 0f);
            }
        }

        public void Stop()
        {
            playing = false;
        }

        /// <summary>
        /// Same as Stop here, so the position is not kept; in Unity, Pause keeps it and UnPause
        /// resumes playback.
        /// </summary>
        public void Pause()
        {
            playing = false;
        }

        private void OnEnable()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            playing = false;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public class ParticleSystem : Component
    {
        private bool playing;

        public bool isPlaying { get { return playing; } }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.playing = true;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.playing = false;
            }
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
        }
    }

    public enum LightShadows
    {
        None = 0,
        Hard = 1,
        Soft = 2
    }

    public class Light : Behaviour
    {
        public LightShadows shadows = LightShadows.None;
    }

    public class LensFlare : Behaviour
    {
    }

    public sealed class RenderSettings : Object
    {
        public static bool fog { get; set; }
    }

    public class Renderer : Component
    {
        private bool boundsSet;
        private Bounds fixedBounds;

        public bool enabled = true;

        /// <summary>A unit box at the transform's position unless the host set one.</summary>
        public Bounds bounds
        {
            // With nothing set this is a unit box at the position; Unity computes world bounds
            // from the mesh instead.
            get { return boundsSet ? fixedBounds : new Bounds(transform.position, Vector3.one); }
            set
            {
                fixedBounds = value;
                boundsSet = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public Renderer[] renderers;

        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            this.renderers = renderers;
        }
    }

    public class LODGroup : Component
    {
        private LOD[] lods = new LOD[0];

        public LOD[] GetLODs()
        {
            return (LOD[])lods.Clone();
        }

        public void SetLODs(LOD[] scriptingLODs)
        {
            lods = (LOD[])scriptingLODs.Clone();
        }
    }

    public class Canvas : Behaviour
    {
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }

        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        private static Texture2D black;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>The same 4x4 object on every call.</summary>
        public static Texture2D blackTexture
        {
            get { return black ?? (black = new Texture2D(4, 4) { name = "Black" }); }
        }

    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite.texture = texture;
            sprite.rect = rect;
            sprite.name = texture != null ? texture.name : string.Empty;
            return sprite;
        }
    }
}
