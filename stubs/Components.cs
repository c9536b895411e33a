// Stand-in for UnityEngine's built-in components and services that src/ uses: rendering
// (Material, Renderer, LineRenderer, Light, RenderSettings), sound, particles, physics
// (colliders, Rigidbody, Collision, Physics.Raycast), scenes and the inspector attributes.
// Nothing is drawn, heard or simulated: each part keeps its state where the host can read it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }

    // Colours and floats by property name; color is "_Color".
    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        HashSet<string> keywords = new HashSet<string>();

        /// <summary>
        /// Unity's Material has no parameterless constructor and needs a shader or a source
        /// material; here a new material simply starts with no properties, so color reads white.
        /// </summary>
        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            keywords = new HashSet<string>(source.keywords);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Color GetColor(string property) => colors.TryGetValue(property, out Color c) ? c : Color.white;
        public void SetColor(string property, Color value) => colors[property] = value;
        public float GetFloat(string property) => floats.TryGetValue(property, out float f) ? f : 0f;
        public void SetFloat(string property, float value) => floats[property] = value;
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
        public void EnableKeyword(string keyword) => keywords.Add(keyword);

        // Blends every colour and float of start and end into this material.
        public void Lerp(Material start, Material end, float t)
        {
            foreach (string property in start.colors.Keys.Union(end.colors.Keys))
            {
                SetColor(property, Color.Lerp(start.GetColor(property), end.GetColor(property), t));
            }
            foreach (string property in start.floats.Keys.Union(end.floats.Keys))
            {
                SetFloat(property, Mathf.Lerp(start.GetFloat(property), end.GetFloat(property), t));
            }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] slots = new Material[1];
        // Slots holding this renderer's own copies, made on the first read of material(s).
        bool[] owned = new bool[1];

        public Material[] sharedMaterials
        {
            get { return slots; }
            set
            {
                slots = (Material[])value.Clone();
                owned = new bool[value.Length];
            }
        }

        public Material sharedMaterial
        {
            get { return slots.Length > 0 ? slots[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }

        public Material material
        {
            get { return materials[0]; }
            set
            {
                slots[0] = value;
                owned[0] = false;
            }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < slots.Length; i++)
                {
                    if (!owned[i] && slots[i] != null)
                    {
                        slots[i] = new Material(slots[i]) { name = slots[i].name + " (Instance)" };
                        owned[i] = true;
                    }
                }
                return (Material[])slots.Clone();
            }
            set { sharedMaterials = value; }
        }

        /// <summary>
        /// This gives only a centre at the object's position, with no size, whereas Unity's
        /// renderer bounds enclose the drawn mesh in world space.
        /// </summary>
        public Bounds bounds => new Bounds { center = transform.position };
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];

        public int positionCount
        {
            get { return points.Length; }
            set { Array.Resize(ref points, value); }
        }

        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public Color color = Color.white;
    }

    public static class RenderSettings
    {
        public static Material skybox;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        bool playing;

        public bool isPlaying => playing;
        /// <summary>
        /// Play only sets a flag that Stop clears, so isPlaying stays true after Play, while
        /// Unity's source stops by itself when a non-looping clip ends.
        /// </summary>
        public void Play() => playing = true;
        public void Stop() => playing = false;
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time)
        {
            this.color = color;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys = new GradientColorKey[0];
        public GradientAlphaKey[] alphaKeys = new GradientAlphaKey[0];

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        // The colour at time t, blended linearly between the keys around it.
        public Color Evaluate(float time)
        {
            Color c = Blend(colorKeys.Select(k => (k.time, k.color)).ToArray(), time, Color.white);
            Color a = Blend(alphaKeys.Select(k => (k.time, new Color(k.alpha, k.alpha, k.alpha, k.alpha))).ToArray(), time, Color.white);
            return new Color(c.r, c.g, c.b, a.a);
        }

        static Color Blend((float time, Color value)[] keys, float t, Color fallback)
        {
            if (keys.Length == 0)
            {
                return fallback;
            }
            if (t <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (t <= keys[i].time)
                {
                    return Color.Lerp(keys[i - 1].value, keys[i].value, (t - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    public class ParticleSystem : Component
    {
        public bool loop = true;
        public float emissionRate = 10f;
        public Color startColor = Color.white;
        bool playing;
        bool colorOverLifetimeEnabled;
        Gradient colorOverLifetimeGradient;

        public bool isPlaying => playing;
        /// <summary>
        /// Nothing in this class ever clears playing, so once played the system reports playing for
        /// good, while Unity's system stops on its own after a non-looping run.
        /// </summary>
        public void Play() => playing = true;

        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);

        public struct MinMaxGradient
        {
            public Gradient gradient;

            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient { gradient = gradient };
        }

        // Writes through to its system, as Unity's modules do.
        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem system;

            internal ColorOverLifetimeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get { return system.colorOverLifetimeEnabled; }
                set { system.colorOverLifetimeEnabled = value; }
            }

            public MinMaxGradient color
            {
                get { return system.colorOverLifetimeGradient; }
                set { system.colorOverLifetimeGradient = value.gradient; }
            }
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class MeshCollider : Collider
    {
        public bool convex;
    }

    public class CharacterController : Collider
    {
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public Vector3 velocity;
    }

    // Built by the host for OnCollisionEnter.
    public class Collision
    {
        public Collider collider;
        public Vector3 impulse;

        public Collision(Collider collider, Vector3 impulse)
        {
            this.collider = collider;
            this.impulse = impulse;
        }

        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public Vector3 normal;
        public float distance;

        public Transform transform => collider == null ? null : collider.transform;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);
        }

        // The nearest enabled BoxCollider on an active object that the ray enters within
        // maxDistance; boxes are axis-aligned in the world and one holding the origin is skipped.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            // Only BoxColliders are tested and no layer is skipped, unlike Unity's Raycast, which
            // hits every collider type, including MeshColliders such as the top soil's, and by
            // default ignores the Ignore Raycast layer.
            hitInfo = default(RaycastHit);
            Vector3 d = direction.normalized;
            bool found = false;
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled)
                {
                    continue;
                }
                Vector3 scale = box.transform.lossyScale;
                Vector3 centre = box.transform.position + Vector3.Scale(box.center, scale);
                Vector3 size = Vector3.Scale(box.size, scale);
                Vector3 half = new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)) * 0.5f;
                Vector3 min = centre - half;
                Vector3 max = centre + half;
                float enter = float.NegativeInfinity;
                float exit = float.PositiveInfinity;
                Vector3 normal = Vector3.zero;
                bool miss = false;
                for (int axis = 0; axis < 3 && !miss; axis++)
                {
                    float o = axis == 0 ? origin.x : axis == 1 ? origin.y : origin.z;
                    float v = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
                    float lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z;
                    float hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
                    if (Math.Abs(v) < 1e-8f)
                    {
                        miss = o < lo || o > hi;
                        continue;
                    }
                    float t1 = (lo - o) / v;
                    float t2 = (hi - o) / v;
                    float near = Math.Min(t1, t2);
                    if (near > enter)
                    {
                        enter = near;
                        float side = v > 0 ? -1f : 1f;
                        normal = new Vector3(axis == 0 ? side : 0f, axis == 1 ? side : 0f, axis == 2 ? side : 0f);
                    }
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (miss || enter > exit || enter < 0f || enter > maxDistance || (found && enter >= hitInfo.distance))
                {
                    continue;
                }
                found = true;
                hitInfo = new RaycastHit { collider = box, point = origin + d * enter, normal = normal, distance = enter };
            }
            return found;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        internal static Scene active;

        /// <summary>
        /// This only records the name so that GetActiveScene reports it; no objects are unloaded or
        /// loaded, unlike Unity, which replaces the current scene with the named one.
        /// </summary>
        public static void LoadScene(string sceneName) => active = new Scene { name = sceneName };
        public static Scene GetActiveScene() => active;
    }
}

namespace UnityEngine.Playables
{
    // Only the namespace is used by src/ (MeltingIce); this enum gives it a type.
    public enum PlayState
    {
        Paused,
        Playing
    }
}
