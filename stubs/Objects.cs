// Stand-in for Unity's objects and components: GameObject, Transform, MonoBehaviour, Rigidbody,
// BoxCollider, Renderer, Camera, audio and the attributes, with only the members that the game's
// scripts call. Messages, activation, destruction and physics are run by Engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        [NonSerialized] internal bool destroyed;

        static bool Dead(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj) => Engine.toDestroy.Add(obj);
        /// <summary>
        /// A child object marks its root as persistent here, whereas Unity's DontDestroyOnLoad
        /// works only on root GameObjects or on components of them.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) => ((obj as Component)?.gameObject ?? (GameObject)obj).transform.root.gameObject.persistent = true;
        /// <summary>
        /// In both overloads a component passed as original fails the GameObject cast and throws
        /// here; Unity's Instantiate clones the component's GameObject and returns the copied
        /// component.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)(Object)Engine.Clone((GameObject)(Object)original);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject go = Engine.Clone((GameObject)(Object)original, position, rotation);
            return (T)(Object)go;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        [NonSerialized] internal bool activeSelfValue = true, persistent, asset;
        [NonSerialized] internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            if (was != activeInHierarchy) Engine.Activation(this, !was);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            if (c is Transform t && transform != null)
            {
                components.Remove(transform);
                transform = t;
            }
            components.Add(c);
            Engine.Serialize(c);
            if (c is MonoBehaviour mb) Engine.Added(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default(T);
        }

        public Component GetComponent(string type) => components.Find(c => c.GetType().Name == type);

        public void SendMessage(string methodName, object value) => Engine.Send(this, methodName, value);

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag) =>
            Engine.objects.Find(go => go.tag == tag && go.activeInHierarchy && !go.destroyed);
    }

    public class Component : Object
    {
        [NonSerialized] public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started, live;

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.Invocation { target = this, method = methodName, due = Time.time + time, rate = repeatRate });
        public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.target == this);
        public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Engine.Call(this, methodName, null));
        public void StartCoroutine(IEnumerator routine) => Engine.Step(new Engine.Coroutine { owner = this, routine = routine });
    }

    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        [NonSerialized] Transform parentValue;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return parentValue; }
            // Only position and rotation are kept; localScale is left as is, so world scale
            // changes under a scaled parent, whereas Unity's parent setter also keeps the world
            // scale.
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                parentValue?.children.Remove(this);
                parentValue = value;
                value?.children.Add(this);
                position = p;
                rotation = r;
            }
        }

        public Transform root => parentValue == null ? this : parentValue.root;
        Vector3 lossyScale => parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale);

        public Vector3 position
        {
            get { return parentValue == null ? localPosition : parentValue.position + parentValue.rotation * Vector3.Scale(parentValue.lossyScale, localPosition); }
            set
            {
                if (parentValue == null) { localPosition = value; return; }
                Vector3 p = Quaternion.Inverse(parentValue.rotation) * (value - parentValue.position), s = parentValue.lossyScale;
                localPosition = new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
            set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);

        // world box of a local box, for the colliders
        internal void Bounds(Vector3 center, Vector3 size, out Vector3 min, out Vector3 max)
        {
            Quaternion r = rotation;
            Vector3 h = Vector3.Scale(lossyScale, size) / 2, c = position + r * Vector3.Scale(lossyScale, center);
            Vector3 ax = r * new Vector3(h.x, 0, 0), ay = r * new Vector3(0, h.y, 0), az = r * new Vector3(0, 0, h.z);
            Vector3 e = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            min = c - e;
            max = c + e;
        }
    }

    public class RectTransform : Transform { }

    public enum ForceMode { VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool useGravity = true, isKinematic;
        public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
        public void AddTorque(Vector3 torque, ForceMode mode) => angularVelocity += torque;
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;
        /// <summary>
        /// Looks only on the collider's own GameObject; Unity's attachedRigidbody also finds a
        /// Rigidbody on a parent.
        /// </summary>
        internal Rigidbody attachedRigidbody => gameObject.GetComponent<Rigidbody>();
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public class Material : Object { }

    public class Renderer : Behaviour
    {
        public Material material;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
    }

    public class MeshRenderer : Renderer { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        /// <summary>
        /// Does nothing here; Unity computes the vertex normals from the triangles.
        /// </summary>
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        Mesh meshValue;
        public Mesh mesh
        {
            // Returns the assigned mesh itself; Unity gives a duplicate of an assigned mesh on the
            // first read.
            get { return meshValue ?? (meshValue = new Mesh()); }
            set { meshValue = value; }
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool ignoreListenerVolume;
        [NonSerialized] bool playing, paused;
        /// <summary>
        /// Stays true until Stop or Pause, since no clip ever ends here; in Unity it turns false
        /// once a non-looping clip finishes.
        /// </summary>
        public bool isPlaying => playing;
        public void Play() { playing = true; paused = false; }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { if (playing) { playing = false; paused = true; } }
        public void UnPause() { if (paused) { playing = true; paused = false; } }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}
