// Stand-in for Unity's assets, renderers, particles, physics, asset bundles, networking flags and
// UI pieces that the plug-in touches: not Unity. Nothing is drawn; values are kept for the code to read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Sprite : Object { public Texture2D texture = new Texture2D(); }
    public class Mesh : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        internal Material(string name) { this.name = name; }
        public Material(Material source) { name = source.name; foreach (var p in source.properties) properties[p.Key] = p.Value; }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Color color { get => properties.TryGetValue("_Color", out object c) ? (Color)c : Color.white; set => SetColor("_Color", value); }
        public void SetFloat(string property, float value) => properties[property] = value;
        public void SetColor(string property, Color value) => properties[property] = value;
        public void SetTexture(string property, Texture value) => properties[property] = value;
        public Texture GetTexture(string property) => properties.TryGetValue(property, out object t) ? t as Texture : null;
        public void SetTextureOffset(string property, Vector2 value) => properties[property + "_ST_Offset"] = value;
        public void SetTextureScale(string property, Vector2 value) => properties[property + "_ST_Scale"] = value;
    }

    public enum LineTextureMode { Stretch, Tile, DistributePerSegment, RepeatPerSegment }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public Material[] materials = new Material[0];
        /// <summary>
        /// The getter hands back the shared first material itself, so changes through it reach
        /// every holder of that material. In Unity, reading Renderer.material makes and assigns a
        /// per-renderer copy first.
        /// </summary>
        public Material material
        {
            get => materials.Length > 0 ? materials[0] : null;
            set { if (materials.Length == 0) materials = new Material[1]; materials[0] = value; }
        }
    }
    public class LineRenderer : Renderer { public float widthMultiplier = 1f, endWidth = 1f; public LineTextureMode textureMode; }
    public class TrailRenderer : Renderer { public float time = 5f, widthMultiplier = 1f, endWidth = 1f; }
    public class ParticleSystemRenderer : Renderer { public float lengthScale = 2f; }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }

    public enum ParticleSystemAnimationType { WholeSheet, SingleRow }
    public enum ParticleSystemAnimationRowMode { Custom, Random, MeshIndex }
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemAnimationTimeMode { Lifetime, Speed, FPS }

    public class ParticleSystem : Component
    {
        public MainModule main = new MainModule();
        public TextureSheetAnimationModule textureSheetAnimation = new TextureSheetAnimationModule();
        public bool isPlaying;
        /// <summary>
        /// Play only raises isPlaying on this system and, by default, on the systems below it.
        /// Nothing is emitted or simulated, and lifetimes and sheet settings are only stored.
        /// </summary>
        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem p in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }) p.isPlaying = true;
        }

        [Serializable] public class MainModule { public MinMaxCurve startLifetime = new MinMaxCurve(5f); public float startSizeMultiplier = 1f; }
        [Serializable]
        public class TextureSheetAnimationModule
        {
            public bool enabled;
            public int numTilesX = 1, numTilesY = 1;
            public ParticleSystemAnimationType animation;
            public ParticleSystemAnimationRowMode rowMode;
            public ParticleSystemAnimationTimeMode timeMode;
            public MinMaxCurve frameOverTime, startFrame;
        }
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constantMin, constantMax, curveMultiplier;
            public AnimationCurve curve;
            public MinMaxCurve(float constant) : this() { constantMax = constant; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { mode = ParticleSystemCurveMode.Curve; curveMultiplier = multiplier; this.curve = curve; }
        }
    }

    public class Light : Behaviour { public Color color = Color.white; public float range = 10f; }
    public class Rigidbody : Component { public float mass = 1f; }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public string currentState;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetFloat(string name, float value) => floats[name] = value;
        /// <summary>
        /// Only the state name is recorded. No state machine runs, so no transition or parameter
        /// change follows from it.
        /// </summary>
        public void Play(string stateName) => currentState = stateName;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider ? collider.transform : null;
    }

    // Colliders are simple shapes; a ray that starts inside one does not hit it, as in Unity.
    public abstract class Collider : Component
    {
        internal static readonly List<Collider> all = new List<Collider>();
        public bool enabled = true;
        protected Collider() { all.Add(this); }
        internal abstract bool Cast(Ray ray, float radius, out float distance, out Vector3 normal);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        /// <summary>
        /// The radius is used unscaled, plus the cast width. Unity scales a sphere collider's
        /// radius by the largest component of the transform's lossy scale.
        /// </summary>
        public float radius = 0.5f;
        internal override bool Cast(Ray ray, float extra, out float distance, out Vector3 normal)
        {
            Vector3 c = transform.TransformPoint(center), oc = ray.origin - c;
            float r = radius + extra, b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r, disc = b * b - q;
            distance = -b - (float)Math.Sqrt(Math.Max(disc, 0));
            normal = (ray.GetPoint(distance) - c).normalized;
            return q > 0 && disc >= 0 && distance >= 0;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override bool Cast(Ray ray, float extra, out float distance, out Vector3 normal)
        {
            Quaternion inverse = Quaternion.Inverse(transform.rotation);
            Vector3 o = inverse * (ray.origin - transform.TransformPoint(center)), d = inverse * ray.direction;
            float[] po = { o.x, o.y, o.z }, pd = { d.x, d.y, d.z }, half = { size.x / 2 + extra, size.y / 2 + extra, size.z / 2 + extra };
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(pd[i]) < 1e-8f) { if (Math.Abs(po[i]) > half[i]) { distance = 0; normal = Vector3.zero; return false; } continue; }
                float t1 = (-half[i] - po[i]) / pd[i], t2 = (half[i] - po[i]) / pd[i];
                if (Math.Min(t1, t2) > near) { near = Math.Min(t1, t2); axis = i; }
                far = Math.Min(far, Math.Max(t1, t2));
            }
            var n = new float[3];
            n[axis] = pd[axis] > 0 ? -1 : 1;
            normal = transform.rotation * new Vector3(n[0], n[1], n[2]);
            distance = near;
            return near <= far && near >= 0;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = RaycastAll(ray, maxDistance, layerMask).FirstOrDefault();
            return hitInfo.collider;
        }

        // Every live collider on the mask that the ray, widened by radius, meets within maxDistance, nearest first.
        internal static List<RaycastHit> RaycastAll(Ray ray, float maxDistance, int layerMask, float radius = 0f)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Collider.all.ToList())
                if (c && c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0
                    && c.Cast(ray, radius, out float distance, out Vector3 normal) && distance <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = distance, normal = normal, point = ray.GetPoint(distance) });
            return hits.OrderBy(h => h.distance).ToList();
        }
    }

    /// <summary>
    /// Reads the plain-text placeholder bundle: one asset a line, "sprite NAME", "texture NAME",
    /// "material NAME" or "prefab NAME", then the prefab's children indented one space a level as
    /// "name[@x,y,z][: Component ...]", a leading "-" marking an inactive child. A ChildLocator
    /// on a prefab names every child; renderers get a blank material with a blank texture.
    /// </summary>
    public class AssetBundle : Object
    {
        readonly List<Object> assets = new List<Object>();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            var bundle = new AssetBundle();
            var stack = new List<GameObject>();
            foreach (string raw in new StreamReader(stream).ReadToEnd().Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
                int depth = line.Length - line.TrimStart(' ').Length;
                if (depth == 0)
                {
                    string kind = line.Substring(0, line.IndexOf(' ')), rest = line.Substring(kind.Length + 1);
                    if (kind == "sprite") bundle.assets.Add(new Sprite { name = rest });
                    else if (kind == "texture") bundle.assets.Add(new Texture2D { name = rest });
                    else if (kind == "material") bundle.assets.Add(new Material(rest));
                    else
                    {
                        stack.Clear();
                        stack.Add(ParseObject(rest, null));
                        stack[0].isPrefab = true;
                        bundle.assets.Add(stack[0]);
                    }
                    continue;
                }
                stack.RemoveRange(depth, stack.Count - depth);
                stack.Add(ParseObject(line.Trim(), stack[depth - 1].transform));
            }
            foreach (GameObject prefab in bundle.assets.OfType<GameObject>())
                foreach (RoR2.ChildLocator locator in prefab.GetComponentsInChildren<RoR2.ChildLocator>(true))
                    locator.transformPairs = locator.gameObject.GetComponentsInChildren<Transform>(true).Skip(1)
                        .Select(t => new RoR2.ChildLocator.NameTransformPair { name = t.name, transform = t }).ToArray();
            return bundle;
        }

        static GameObject ParseObject(string text, Transform parent)
        {
            string[] parts = text.Split(':');
            string head = parts[0].Trim();
            bool inactive = head.StartsWith("-");
            string[] place = head.TrimStart('-').Split('@');
            var go = new GameObject(place[0]) { activeSelf = !inactive };
            if (place.Length > 1)
            {
                float[] p = place[1].Split(',').Select(float.Parse).ToArray();
                go.transform.localPosition = new Vector3(p[0], p[1], p[2]);
            }
            if (parent) go.transform.SetParent(parent, false);
            if (parts.Length > 1)
                foreach (string typeName in parts[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    Type type = typeof(AssetBundle).Assembly.GetTypes().First(t => t.Name == typeName && typeof(Component).IsAssignableFrom(t));
                    var c = (Component)Activator.CreateInstance(type, true);
                    go.Attach(c);
                    if (c is Renderer r) r.material = new Material(go.name) { mainTexture = new Texture2D() };
                }
            return go;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            var asset = (T)assets.FirstOrDefault(a => a.name == name && a is T);
            if (!asset) Debug.LogError($"asset bundle has no {typeof(T).Name} named {name}");
            return asset;
        }
    }
}

namespace UnityEngine.Rendering { public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly } }

namespace UnityEngine.Events
{
    [Serializable] public class PersistentCallGroup { }
    [Serializable] public class UnityEvent { public PersistentCallGroup m_PersistentCalls = new PersistentCallGroup(); }
}

namespace UnityEngine.Networking
{
    public class NetworkIdentity : Behaviour { public bool localPlayerAuthority; }
    /// <summary>
    /// Always true here, so code guarded by it always runs. In Unity, active is true only while a
    /// server is running.
    /// </summary>
    public static class NetworkServer { public static bool active => true; }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public Color color = Color.white;
        public float fillAmount = 1f;
        public Type type;
        public FillMethod fillMethod;
        public bool fillCenter = true;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour { public string text = ""; }
}
