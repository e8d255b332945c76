// Stand-in for the Unity engine (UnityEngine): scene objects, components, prefabs and Instantiate,
// Unity's null for destroyed objects. Written from what the game's scripts call; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; } = "";

        internal virtual bool IsGone => destroyed;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.IsGone;

        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Takes a GameObject (with its children) out of the scene, or a component off its object.</summary>
        public static void Destroy(Object o)
        {
            if (o is GameObject go)
            {
                foreach (GameObject part in go.Tree())
                {
                    part.destroyed = true;
                    GameObject.scene.Remove(part);
                }
                go.transform.SetParent(null);
            }
            else if (o is Component c && !(c is Transform))
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        public static void DestroyObject(Object o) => Destroy(o);

        public static GameObject Instantiate(GameObject original)
        {
            GameObject copy = original.Copy(null);
            copy.name += "(Clone)";
            return copy;
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Instantiate(original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        public override string ToString() => name;
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        bool prefab;

        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; private set; }
        public GameObject gameObject => this;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            scene.Add(this);
        }

        public bool activeSelf => active;

        public bool activeInHierarchy =>
            active && !destroyed && (transform.parent == null ? !prefab : transform.parent.gameObject.activeInHierarchy);

        /// <summary>Host side: keeps this object and its children out of the scene, as a prefab asset.</summary>
        public GameObject AsPrefab()
        {
            prefab = true;
            foreach (GameObject part in Tree()) scene.Remove(part);
            return this;
        }

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (Transform child in transform.children.ToList())
                foreach (GameObject part in child.gameObject.Tree())
                    yield return part;
        }

        public void SetActive(bool value)
        {
            active = value;
            if (value) PlayerLoop.Awake(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            PlayerLoop.Awake(this);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public Component[] GetComponents(Type type) => components.Where(type.IsInstanceOfType).ToArray();

        public Component[] GetComponentsInChildren(Type type) =>
            Tree().Where(g => g == this || g.activeInHierarchy).SelectMany(g => g.GetComponents(type)).ToArray();

        public static GameObject Find(string name) => scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        /// <summary>
        /// An undefined tag gives an empty array in this stub, which has no tag list, while Unity
        /// throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            scene.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        /// <summary>A deep copy: children, components with their fields, a material of its own per renderer.</summary>
        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(name) { tag = tag, layer = layer, active = active };
            copy.transform.SetParent(parent);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            foreach (Component c in components.Where(c => !(c is Transform)))
            {
                Component clone = c.Clone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (Transform child in transform.children) child.gameObject.Copy(copy.transform);
            if (parent == null) PlayerLoop.Awake(copy);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal override bool IsGone => destroyed || gameObject.destroyed;

        internal virtual Component Clone()
        {
            Component c = (Component)MemberwiseClone();
            c.destroyed = false;
            return c;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public Component[] GetComponents(Type type) => gameObject.GetComponents(type);
        public Component[] GetComponentsInChildren(Type type) => gameObject.GetComponentsInChildren(type);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        /// <summary>
        /// The local position and rotation are kept, so the world place moves with the new parent;
        /// Unity's SetParent with one argument keeps the world place instead.
        /// </summary>
        public void SetParent(Transform value)
        {
            parent?.children.Remove(this);
            parent = value;
            parent?.children.Add(this);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        public void Rotate(float xAngle, float yAngle, float zAngle) =>
            localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Material
    {
        public Color color = Color.white;
    }

    public class Renderer : Behaviour
    {
        public Material material = new Material();

        internal override Component Clone()
        {
            Renderer r = (Renderer)base.Clone();
            r.material = new Material { color = material.color };
            return r;
        }
    }

    /// <summary>A box of the given size around its object's position, for mouse messages and raycasts.</summary>
    public class Collider : Behaviour
    {
        public Vector3 size = Vector3.one;
    }

    public class AudioSource : Behaviour
    {
        public float pitch = 1;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// In this stub isPlaying stays true until Stop or Pause, while in Unity it turns false
        /// when the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
    }

    public class LineRenderer : Renderer
    {
        readonly Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Camera : Behaviour
    {
    }

    public class GUIText : Behaviour
    {
        public string text = "";
    }

    public class Sprite : Object
    {
    }

    public class GUISkin : Object
    {
    }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public int width, height;
        public FilterMode filterMode = FilterMode.Bilinear;
        public int anisoLevel = 1;
        public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
        public float mipMapBias;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored in this stub and AddComponent never adds it, whereas Unity adds the
        /// required components when the component is added.
        /// </summary>
        public RequireComponent(Type type)
        {
        }
    }
}
