// Stand-in for the Unity engine's built-in components and device input: Camera, Screen, Physics
// raycasts against box colliders, Input fed by the device (Device.cs), Animator, ParticleSystem,
// MeshRenderer with its Material, AudioSource (no sound device: it keeps the state) and
// RectTransform. A plain stand-in: each keeps the state the game sets and reads.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Here this reads straight from localPosition, whatever the anchors and pivot. In Unity,
        /// anchoredPosition is measured from the anchor reference point, so it matches
        /// localPosition only for some anchor and pivot settings.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            RectTransform rect = other as RectTransform;
            if (rect != null)
            {
                anchorMin = rect.anchorMin;
                anchorMax = rect.anchorMax;
                sizeDelta = rect.sizeDelta;
                pivot = rect.pivot;
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed here at 1080 by 1920 pixels. In Unity, width and height report
        /// the size of the current display or window.
        /// </summary>
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }

        // A portrait phone whose top 60 pixels are taken by the notch.
        public static Rect safeArea
        {
            get { return new Rect(0, 0, 1080, 1860); }
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public static Camera main
        {
            get
            {
                foreach (Camera c in PlayerLoop.Live<Camera>())
                {
                    if (c.enabled && c.tag == "MainCamera")
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        float tanHalf
        {
            get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
        }

        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float x = p.x / (p.z * tanHalf * aspect);
            float y = p.y / (p.z * tanHalf);
            return new Vector3(x * 0.5f + 0.5f, y * 0.5f + 0.5f, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 v = WorldToViewportPoint(world);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        Vector3 CameraDirection(Vector3 screen)
        {
            float x = (screen.x / Screen.width * 2 - 1) * tanHalf * aspect;
            float y = (screen.y / Screen.height * 2 - 1) * tanHalf;
            return new Vector3(x, y, 1);
        }

        public Ray ScreenPointToRay(Vector3 screen)
        {
            return new Ray(transform.position, transform.rotation * CameraDirection(screen));
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            return transform.position + transform.rotation * (CameraDirection(screen) * screen.z);
        }
    }

    public struct Ray
    {
        Vector3 m_origin;
        Vector3 m_direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_origin = origin;
            m_direction = direction.normalized;
        }

        public Vector3 origin
        {
            get { return m_origin; }
        }

        public Vector3 direction
        {
            get { return m_direction; }
        }

        public Vector3 GetPoint(float distance)
        {
            return m_origin + m_direction * distance;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }

        public Transform transform
        {
            get { return collider == null ? null : collider.transform; }
        }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator LayerMask(int mask)
        {
            LayerMask m;
            m.value = mask;
            return m;
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        /// <summary>
        /// Only BoxCollider overrides this, so any other kind of collider is never hit in this
        /// stub. In Unity, every collider type takes part in raycasts.
        /// </summary>
        internal virtual bool Hit(Ray ray, out float distance)
        {
            distance = 0;
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        // The ray in the box's own space; the distance along the world ray stays the same.
        internal override bool Hit(Ray ray, out float distance)
        {
            distance = 0;
            Transform t = transform;
            Vector3 o = t.InverseTransformPoint(ray.origin) - center;
            Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - center - o;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, half = { size.x / 2, size.y / 2, size.z / 2 };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-9)
                {
                    if (os[i] < -half[i] || os[i] > half[i])
                    {
                        return false;
                    }
                    continue;
                }
                float a = (-half[i] - os[i]) / ds[i], b = (half[i] - os[i]) / ds[i];
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
            }
            if (near > far || far < 0)
            {
                return false;
            }
            // A ray that starts inside the box hits it here at distance 0. Unity's Physics.Raycast
            // does not report a collider that the ray starts inside.
            distance = Math.Max(near, 0);
            return true;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float best = maxDistance;
            bool any = false;
            // Every enabled collider is tested here, and layers play no part. In Unity, a Raycast
            // without a layer mask skips colliders on the Ignore Raycast layer.
            foreach (Collider c in PlayerLoop.Live<Collider>())
            {
                float d;
                if (c.enabled && c.Hit(ray, out d) && d <= best)
                {
                    best = d;
                    any = true;
                    hitInfo.collider = c;
                    hitInfo.distance = d;
                    hitInfo.point = ray.GetPoint(d);
                }
            }
            return any;
        }
    }

    public enum KeyCode
    {
        /// <summary>
        /// This stub has only three keys, numbered 0 to 2. Unity's KeyCode has many more, with
        /// Escape as 27 and Q as 113, so casting a number to a key gives different keys here.
        /// </summary>
        None,
        Escape,
        Q
    }

    public struct Touch
    {
        public int fingerId { get; internal set; }
    }

    public static class Input
    {
        static readonly bool[] s_down = new bool[3];
        static readonly bool[] s_up = new bool[3];
        static readonly bool[] s_held = new bool[3];
        static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        static bool s_touching;
        internal static bool s_overUI;

        public static Vector3 mousePosition { get; internal set; }

        /// <summary>
        /// Only button 0 is ever set, by Press, so buttons 1 and 2 always read false here. In
        /// Unity, they report the right and middle mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button)
        {
            return s_down[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return s_up[button];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_keysDown.Contains(key);
        }

        public static int touchCount
        {
            get { return s_touching ? 1 : 0; }
        }

        public static Touch GetTouch(int index)
        {
            if (index != 0 || !s_touching)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            return new Touch();
        }

        // The device: a finger goes down at a screen point, or comes up, for the next frame.
        internal static void Press(Vector3 screen, bool overUI)
        {
            mousePosition = screen;
            s_down[0] = s_held[0] = s_touching = true;
            s_overUI = overUI;
        }

        internal static void Release()
        {
            s_up[0] = true;
            s_held[0] = false;
        }

        internal static void PressKey(KeyCode key)
        {
            s_keysDown.Add(key);
        }

        internal static void EndFrame()
        {
            if (s_up[0])
            {
                s_touching = false;
                s_overUI = false;
            }
            Array.Clear(s_down, 0, 3);
            Array.Clear(s_up, 0, 3);
            s_keysDown.Clear();
        }
    }

    public class Animator : Behaviour
    {
        internal string m_state;

        /// <summary>
        /// This only records the state name, and no animation runs. In Unity, Play starts the named
        /// state on the animator.
        /// </summary>
        public void Play(string stateName)
        {
            m_state = stateName;
        }
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Here isPlaying stays true until Stop is called. In Unity, a system that does not loop
        /// stops playing by itself once its duration has passed and its particles are gone.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();

        public Material()
        {
            name = "Default-Material";
        }

        public Material(Material source)
        {
            name = source.name + " (Instance)";
            foreach (KeyValuePair<string, Texture> kv in source.m_textures)
            {
                m_textures[kv.Key] = kv.Value;
            }
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            m_textures[propertyName] = texture;
        }

        public Texture GetTexture(string propertyName)
        {
            Texture t;
            return m_textures.TryGetValue(propertyName, out t) ? t : null;
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material m_shared = new Material();
        Renderer m_instanceOwner;

        internal override void ResetClone()
        {
            m_instanceOwner = null;
        }

        public Material sharedMaterial
        {
            get { return m_shared; }
            set { m_shared = value; m_instanceOwner = null; }
        }

        // Reading material gives this renderer its own copy the first time, as the engine does.
        public Material material
        {
            get
            {
                if (m_instanceOwner != this)
                {
                    m_shared = new Material(m_shared);
                    m_instanceOwner = this;
                }
                return m_shared;
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        bool m_playing;
        float m_startTime;

        public void Play()
        {
            m_playing = clip != null;
            m_startTime = Time.time;
        }

        public void Stop()
        {
            m_playing = false;
        }

        // A clip that does not loop stops by itself once its length has played.
        public bool isPlaying
        {
            get { return m_playing && (loop || Time.time - m_startTime < clip.length); }
        }
    }
}
