// Stand-in for Unity's rendering, animation, audio and asset types: renderers, canvases, animators, audio, sprites, textures, the main camera and colour parsing. They keep their state and draw nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private int m_SortingOrder;
        private Material m_Material;

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public Material material
        {
            get
            {
                if (m_Material == null)
                {
                    m_Material = new Material();
                }
                return m_Material;
            }
            set { m_Material = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[0];

        [field: SerializeField] public Color startColor { get; set; } = Color.white;

        [field: SerializeField] public Color endColor { get; set; } = Color.white;

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, value); }
        }

        public void SetPositions(Vector3[] positions)
        {
            int count = Math.Min(positions.Length, m_Positions.Length);
            Array.Copy(positions, m_Positions, count);
        }
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class Canvas : Behaviour
    {
        [field: SerializeField] public bool overrideSorting { get; set; }

        [field: SerializeField] public int sortingOrder { get; set; }

        [field: SerializeField] public string sortingLayerName { get; set; } = "Default";

        public Camera worldCamera { get; set; }

        /// <summary>
        /// Unity rebuilds the layout of every canvas here; this stub does nothing.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = value; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }
    }

    public struct AnimatorStateInfo
    {
        private float m_NormalizedTime;

        internal AnimatorStateInfo(float normalizedTime)
        {
            m_NormalizedTime = normalizedTime;
        }

        public float normalizedTime { get { return m_NormalizedTime; } }
    }

    /// <summary>
    /// An animation event of the clip a trigger starts (no trigger: the default state's clip, played
    /// from creation and again after each Play): functionName is called on the animator's object,
    /// with intParameter if it takes one, when that clip has played time seconds.
    /// </summary>
    [Serializable]
    public class AnimationEvent
    {
        public string trigger;
        public float time;
        public string functionName;
        public int intParameter;
    }

    /// <summary>
    /// Every state lasts one second of unscaled time: normalizedTime counts from 0 when the
    /// animator is created and again after each Play, which also (re)plays the events without a
    /// trigger. SetTrigger plays the clip's events given in the prefab file (m_Events); a new
    /// trigger, or the object going inactive, drops the rest.
    /// </summary>
    public class Animator : Behaviour
    {
        private const float StateLength = 1f;
        private static readonly List<Animator> playing = new List<Animator>();
        private static readonly List<Animator> all = new List<Animator>();
        private float startTime = Time.unscaledTime;
        private float triggerTime;
        private int defaultFired;
        [SerializeField] private AnimationEvent[] m_Events = new AnimationEvent[0];
        private readonly List<AnimationEvent> pending = new List<AnimationEvent>();

        static Animator()
        {
            Player.AddTicker(FireEvents);
            Player.AddReset(playing.Clear);
            Player.AddReset(all.Clear);
        }

        public Animator()
        {
            all.Add(this);
        }

        public void SetTrigger(string name)
        {
            triggerTime = Time.unscaledTime;
            pending.Clear();
            pending.AddRange(m_Events.Where(e => e.trigger == name).OrderBy(e => e.time));
            if (pending.Count > 0 && !playing.Contains(this))
            {
                playing.Add(this);
            }
        }

        static void FireEvents()
        {
            foreach (Animator a in all.ToArray())
            {
                if (a.destroyed)
                {
                    all.Remove(a);
                    continue;
                }
                if (a.m_Events.Length == 0 || a.gameObject == null || a.gameObject.IsAsset || !a.enabled || !a.gameObject.activeInHierarchy)
                {
                    continue;
                }
                AnimationEvent[] clip = a.m_Events.Where(e => string.IsNullOrEmpty(e.trigger)).OrderBy(e => e.time).ToArray();
                while (a.defaultFired < clip.Length && clip[a.defaultFired].time <= Time.unscaledTime - a.startTime + 1e-4f && !a.destroyed)
                {
                    AnimationEvent e = clip[a.defaultFired++];
                    Player.Guard(() => a.gameObject.SendMessage(e.functionName, e.intParameter));
                }
            }
            foreach (Animator a in playing.ToArray())
            {
                while (a.pending.Count > 0 && !a.destroyed && a.enabled && a.gameObject.activeInHierarchy
                    && a.pending[0].time <= Time.unscaledTime - a.triggerTime + 1e-4f)
                {
                    AnimationEvent e = a.pending[0];
                    a.pending.RemoveAt(0);
                    Player.Guard(() => a.gameObject.SendMessage(e.functionName, e.intParameter));
                }
                if (a.pending.Count == 0 || a.destroyed || !a.enabled || !a.gameObject.activeInHierarchy)
                {
                    a.pending.Clear();
                    playing.Remove(a);
                }
            }
        }

        /// <summary>
        /// Unlike Unity, which switches to the state with this hash, the stub ignores the hash and
        /// only restarts the state's timing and the default clip's events.
        /// </summary>
        public void Play(int stateNameHash)
        {
            startTime = Time.unscaledTime;
            defaultFired = 0;
        }

        /// <summary>
        /// layerIndex is ignored, and normalizedTime keeps growing past 1, so 2.5 seconds after
        /// Play it is 2.5.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo((Time.unscaledTime - startTime) / StateLength);
        }
    }

    /// <summary>
    /// A source plays from Play (or PlayOneShot) until Stop, or until its clip's length has passed
    /// in unscaled time. Without a clip, Play lasts until Stop.
    /// </summary>
    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private float m_Volume = 1f;
        private bool playing;
        private bool paused;
        private float endTime;
        private float pauseTime;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public bool playOnAwake
        {
            get { return m_PlayOnAwake; }
            set { m_PlayOnAwake = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Math.Clamp(value, 0f, 1f); }
        }

        public bool isPlaying
        {
            get { return playing && !paused && Time.unscaledTime < endTime; }
        }

        public void Play()
        {
            playing = true;
            paused = false;
            endTime = m_Clip == null ? float.PositiveInfinity : Time.unscaledTime + m_Clip.length;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                return;
            }
            float end = Time.unscaledTime + clip.length;
            if (!isPlaying || end > endTime)
            {
                endTime = end;
            }
            playing = true;
            paused = false;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
        }

        public void Pause()
        {
            if (isPlaying)
            {
                paused = true;
                pauseTime = Time.unscaledTime;
            }
        }

        public void UnPause()
        {
            if (paused)
            {
                paused = false;
                endTime += Time.unscaledTime - pauseTime;
            }
        }
    }

    /// <summary>
    /// Unity's length is read-only and comes from the clip's data; here it is a settable value that
    /// starts at one second.
    /// </summary>
    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class ParticleSystem : Component
    {
        private bool playing;

        public bool isPlaying { get { return playing; } }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public class Font : Object
    {
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    /// <summary>
    /// A blank placeholder image known by its name.
    /// </summary>
    public class Sprite : Object
    {
    }

    public class TextAsset : Object
    {
        private readonly string m_Text;

        public TextAsset(string text)
        {
            m_Text = text;
        }

        public string text { get { return m_Text; } }
    }

    /// <summary>
    /// No dynamics are simulated: the body only keeps the values it is given.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }

        [field: SerializeField] public float gravityScale { get; set; } = 1f;

        public void AddForceAtPosition(Vector2 force, Vector2 position)
        {
        }
    }

    /// <summary>
    /// Screen and world coordinates are the same, so the camera maps every point to itself.
    /// </summary>
    public class Camera : Behaviour
    {
        private static Camera s_Main;

        /// <summary>
        /// Unity returns the first enabled camera tagged MainCamera, or null if there is none; this
        /// stub makes a camera object on first use, so it never gives null.
        /// </summary>
        public static Camera main
        {
            get
            {
                if (s_Main == null)
                {
                    var go = new GameObject("Main Camera");
                    DontDestroyOnLoad(go);
                    s_Main = go.AddComponent<Camera>();
                }
                return s_Main;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }

    public static class ColorUtility
    {
        /// <summary>
        /// Reads "#RRGGBB" or "#RRGGBBAA".
        /// </summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0, 0, 0, 0);
            // Unity also reads "#RGB", "#RGBA" and colour names such as "red"; here only the two
            // long forms pass, and any other input returns false with a colour of all zeros.
            if (htmlString == null || !htmlString.StartsWith("#") || (htmlString.Length != 7 && htmlString.Length != 9))
            {
                return false;
            }
            var parts = new float[] { 0, 0, 0, 255 };
            // For "#FF000080" this reads four pairs and gives (1, 0, 0, 128/255); a 7-character
            // string reads three pairs, and alpha stays 255, so the colour is opaque.
            for (int i = 0; i * 2 + 1 < htmlString.Length; i++)
            {
                byte value;
                if (!byte.TryParse(htmlString.Substring(i * 2 + 1, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
                {
                    return false;
                }
                parts[i] = value;
            }
            color = new Color(parts[0] / 255f, parts[1] / 255f, parts[2] / 255f, parts[3] / 255f);
            return true;
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// The rectangle is centred on the transform's world position and sized by its sizeDelta;
        /// the camera is not needed because screen and world coordinates are the same.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 centre = rect.position;
            Vector2 size = rect.sizeDelta;
            return Math.Abs(screenPoint.x - centre.x) <= size.x / 2 && Math.Abs(screenPoint.y - centre.y) <= size.y / 2;
        }
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        [field: SerializeField] public int sortingLayerID { get; set; }

        [field: SerializeField] public int sortingOrder { get; set; }
    }
}
