// Stand-in for Unity's objects and components (UnityEngine), with only the members that src/ and the example call.
// Objects live in Engine's scene. Nothing is rendered and no sound is made: the devices print what they would put out,
// and Physics knows only the rays through sphere colliders. Written from the callers; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        public virtual string name { get => objectName; set => objectName = value; }
        public override string ToString() => name;

        // A copy of the object: new components with the original's public fields; their private state starts fresh.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // Only the original's own components are copied and its children are not cloned,
            // unlike Unity's Instantiate, which copies the whole hierarchy under the object.
            GameObject copy = new GameObject(original.name + "(Clone)");
            copy.transform.localScale = original.transform.localScale;
            copy.transform.localRotation = rotation;
            copy.transform.position = position;
            foreach (Component c in original.components.Skip(1))
            {
                Component n = copy.Add(c.GetType());
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) { f.SetValue(n, f.GetValue(c)); }
            }
            copy.SetActive(original.activeSelf);
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // The cast lets only a GameObject be destroyed here, and it leaves the scene at once,
            // unlike Unity's Destroy, which also removes a single component and delays destruction
            // until the end of the frame.
            GameObject go = (GameObject)obj;
            foreach (Transform child in go.transform) { Destroy(child.gameObject); }
            go.destroyed = true;
            go.transform.parent = null;
            Engine.objects.Remove(go);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Engine.objects.Add(this);
        }
        public GameObject() : this("New Game Object") { }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) { active = value; }

        public static GameObject Find(string name) => Engine.objects.Find(o => o.name == name && o.activeInHierarchy);
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component => (T)Add(typeof(T));

        internal Component Add(Type type)
        {
            // A Canvas or a RectTransform turns the object's transform into a RectTransform, in the same place.
            if ((type == typeof(Canvas) || type == typeof(RectTransform)) && !(transform is RectTransform))
            {
                Transform old = transform;
                RectTransform rect = new RectTransform { gameObject = this, localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
                foreach (Transform child in old) { child.parent = rect; }
                rect.parentTransform = old.parent;
                if (old.parent != null) { old.parent.children[old.parent.children.IndexOf(old)] = rect; }
                components[0] = rect;
            }
            if (type == typeof(RectTransform)) { return transform; }
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        // Calls the method on every script of the object that has it.
        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour script in components.OfType<MonoBehaviour>().ToArray()) { Engine.Call(script, methodName, value); }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.GetComponent<T>();
                if (c != null) { return c; }
            }
            return default;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(routine);
        public void StopCoroutine(IEnumerator routine) => Engine.routines.RemoveAll(r => r.routine == routine);
        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        internal Transform parentTransform;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get => parentTransform;
            // Setting the parent keeps localPosition, localRotation and localScale, so the
            // object's world placement moves with the new parent, unlike Unity's parent setter,
            // which keeps the world placement.
            set { parentTransform?.children.Remove(this); parentTransform = value; value?.children.Add(this); }
        }
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Quaternion rotation => parent == null ? localRotation : parent.rotation * localRotation;
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public void Translate(Vector3 translation) { position += rotation * translation; }
        internal float scale => Mathf.Max(Math.Abs(localScale.x), Mathf.Max(Math.Abs(localScale.y), Math.Abs(localScale.z))) * (parent == null ? 1 : parent.scale);

        Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPosition + localRotation * new Vector3(localScale.x * p.x, localScale.y * p.y, localScale.z * p.z);
            return parent == null ? v : parent.TransformPoint(v);
        }

        Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(localRotation) * ((parent == null ? p : parent.InverseTransformPoint(p)) - localPosition);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
        }
    }

    public class RectTransform : Transform { }

    public class Renderer : Component
    {
        Material own;
        public Material material { get => own ?? (own = new Material()); set => own = value; }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        public float widthMultiplier;
        public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Mesh : Object { }
    public class MeshFilter : Component { public Mesh mesh; }
    /// <summary>
    /// Any name gives a new shader in this stub, while Unity's Shader.Find returns null for a
    /// shader it does not know.
    /// </summary>
    public class Shader : Object { public static Shader Find(string name) => new Shader { name = name }; }

    public class Material : Object
    {
        public Color color = Color.white;
        public Material() { }
        public Material(Shader shader) { name = shader.name; }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class Rigidbody : Component { public float drag; }
    public class Collider : Component { public bool isTrigger; }
    public class SphereCollider : Collider { public float radius = 0.5f; }

    public class ParticleSystem : Component
    {
        public class MainModule { public float startLifetime; public Color startColor; }
        public class EmissionModule { public bool enabled; public float rateOverTime; }
        public class NoiseModule { public bool enabled; public float strength; }
        public MainModule main { get; } = new MainModule();
        public EmissionModule emission { get; } = new EmissionModule();
        public NoiseModule noise { get; } = new NoiseModule();
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit { public Transform transform; }

    // A screen of 1920 x 1080 pixels, seen through a vertical field of view of 60 degrees.
    public class Camera : Component
    {
        const float width = 1920, height = 1080, fieldOfView = 60;
        /// <summary>
        /// The first active object with a Camera counts as the main camera here, whereas Unity's
        /// Camera.main looks for an enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float t = (float)Math.Tan(fieldOfView / 2 * Mathf.Deg2Rad);
            return new Ray(transform.position, transform.rotation * new Vector3((pos.x / width * 2 - 1) * t * width / height, (pos.y / height * 2 - 1) * t, 1));
        }
    }

    public static class Physics
    {
        // The nearest sphere collider of an active object on the ray, its radius scaled with the object.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float nearest = float.MaxValue;
            foreach (GameObject o in Engine.objects.Where(o => o.activeInHierarchy))
            {
                foreach (SphereCollider c in o.components.OfType<SphereCollider>())
                {
                    Vector3 toCentre = o.transform.position - ray.origin;
                    float along = Vector3.Dot(toCentre, ray.direction), r = c.radius * o.transform.scale;
                    float inside = r * r - (Vector3.Dot(toCentre, toCentre) - along * along);
                    if (inside < 0) { continue; }
                    // A ray that starts inside a sphere hits its far side here (along + root),
                    // unlike Unity, whose Raycast does not detect a collider that contains the
                    // ray's origin.
                    float root = Mathf.Sqrt(inside), t = along - root >= 0 ? along - root : along + root;
                    if (t >= 0 && t < nearest) { nearest = t; hitInfo.transform = o.transform; }
                }
            }
            return hitInfo.transform != null;
        }
    }

    public enum RenderMode { WorldSpace }
    public class Canvas : Component { public RenderMode renderMode; public Camera worldCamera; }

    public static class Resources
    {
        // A blank placeholder of the asked type: no assets are shipped.
        public static Object Load(string path, Type systemTypeInstance)
        {
            // A blank object comes back for any path in this stub, where Unity's Resources.Load
            // returns null when nothing is found at the path.
            Object placeholder = (Object)Activator.CreateInstance(systemTypeInstance);
            placeholder.name = path;
            return placeholder;
        }
    }

    // A blank clip: it holds only its name and length.
    public class AudioClip : Object { public float length; }

    // Plays a clip for its length in game time, and prints what it plays.
    public class AudioSource : Component
    {
        float playingUntil = -1;
        public AudioClip clip;
        public bool isPlaying => Time.time < playingUntil;
        public void Play()
        {
            playingUntil = Time.time + clip.length;
            Debug.Log("Sound " + name + " plays " + clip.name);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
