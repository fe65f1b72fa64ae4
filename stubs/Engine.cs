// Stand-in for the Unity engine's core: the host's side that the start program drives. It builds
// scenes from registered builders, runs the frame loop (Awake, OnEnable, Start, FixedUpdate and a
// plain rigidbody step, Update, Invoke, coroutines, LateUpdate, OnGUI), destroys at the end of the
// frame, copies prefabs and sends collision and trigger messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> toDestroy = new List<Object>();
        internal static List<Invocation> invokes = new List<Invocation>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        internal static string activeScene, sceneToLoad;
        static bool building;
        static float fixedAccumulator;
        static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float due, rate;
        }

        internal class Coroutine
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public float wakeAt;
            public int frame;
        }

        // a new start of the game: nothing of an earlier one is left but the PlayerPrefs file
        public static void Begin(string scene)
        {
            foreach (GameObject go in objects.ToArray()) Remove(go);
            toDestroy.Clear();
            invokes.Clear();
            coroutines.Clear();
            touching.Clear();
            Time.time = fixedAccumulator = 0;
            Time.timeScale = 1;
            Time.frameCount = Time.captureFramerate = 0;
            Input.held.Clear();
            Input.down.Clear();
            Input.touches.Clear();
            Input.deviceOrientation = DeviceOrientation.Unknown;
            GUI.drawn.Clear();
            PlayerPrefs.Load();
            Load(scene);
        }

        // a prefab is kept out of the scene: it gets no messages, only copies of it do
        public static GameObject Prefab(GameObject go)
        {
            go.asset = true;
            objects.Remove(go);
            foreach (Transform child in go.transform.children) Prefab(child.gameObject);
            return go;
        }

        static void Load(string scene)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.transform.root.gameObject.persistent) DestroyNow(go);
            }
            activeScene = scene;
            sceneToLoad = null;
            Time.timeSinceLevelLoad = 0;
            int first = objects.Count;
            building = true;
            scenes[scene]();
            building = false;
            foreach (GameObject go in objects.GetRange(first, objects.Count - first))
            {
                if (!go.asset && go.activeInHierarchy) Activation(go, true, false);
            }
            DestroyQueued();
        }

        public static void Frame()
        {
            // Every frame advances a fixed 1/60 second, or 1/captureFramerate when that is set.
            // Unity also steps by 1/captureFramerate when it is set, but otherwise uses the real
            // time the last frame took.
            Time.unscaledDeltaTime = Time.captureFramerate > 0 ? 1f / Time.captureFramerate : 1f / 60;
            Time.frameDelta = Time.unscaledDeltaTime * Time.timeScale;
            Time.time += Time.frameDelta;
            Time.timeSinceLevelLoad += Time.frameDelta;
            Time.frameCount++;
            foreach (MonoBehaviour mb in Enabled<MonoBehaviour>())
            {
                if (!mb.started)
                {
                    mb.started = true;
                    Call(mb, "Start", null);
                }
            }
            fixedAccumulator += Time.frameDelta;
            while (fixedAccumulator >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Broadcast("FixedUpdate", null);
                PhysicsStep(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            Broadcast("Update", null);
            foreach (Invocation i in invokes.ToArray())
            {
                if (Time.time < i.due || !invokes.Contains(i)) continue;
                if (i.rate < 0 || i.target.destroyed) invokes.Remove(i);
                else i.due += i.rate;
                if (!i.target.destroyed) Call(i.target, i.method, null);
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.frame == Time.frameCount || Time.time < c.wakeAt) continue;
                coroutines.Remove(c);
                Step(c);
            }
            Broadcast("LateUpdate", null);
            GUI.drawn.Clear();
            Broadcast("OnGUI", null);
            GUI.pressed = null;
            DestroyQueued();
            if (sceneToLoad != null) Load(sceneToLoad);
        }

        // the enabled components of a type on the active objects
        internal static List<T> Enabled<T>() where T : Behaviour
        {
            List<T> found = new List<T>();
            foreach (GameObject go in objects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (c is T b && b.enabled) found.Add(b);
                }
            }
            return found;
        }

        // a message to every active behaviour that has started
        public static void Broadcast(string message, object arg)
        {
            foreach (MonoBehaviour mb in Enabled<MonoBehaviour>())
            {
                if (mb.started && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, message, arg);
            }
        }

        internal static void Send(GameObject go, string message, object arg)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) Call(mb, message, arg);
            }
        }

        internal static object Call(MonoBehaviour target, string name, object arg)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = Array.Find(t.GetMethods(Fields), m => m.Name == name && m.GetParameters().Length <= 1);
                }
                methods[(type, name)] = method;
            }
            if (method == null) return null;
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
                return null;
            }
        }

        internal static void Step(Coroutine c)
        {
            if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) return;
            try
            {
                if (!c.routine.MoveNext()) return;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return;
            }
            // Only WaitForSeconds delays a coroutine here; any other yielded value, such as null,
            // WaitForEndOfFrame or an IEnumerator, resumes it on the next frame. Unity runs a
            // yielded IEnumerator as a nested coroutine and resumes WaitForEndOfFrame later in the
            // same frame.
            c.wakeAt = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
            c.frame = Time.frameCount;
            coroutines.Add(c);
        }

        // Awake and OnEnable when an object becomes active, OnDisable when it stops being so
        internal static void Activation(GameObject go, bool active, bool children = true)
        {
            if (building || go.asset) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    if (active) Wake(mb);
                    else if (mb.live)
                    {
                        mb.live = false;
                        Call(mb, "OnDisable", null);
                    }
                }
            }
            if (!children) return;
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) Activation(child.gameObject, active);
            }
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake", null);
            }
            if (mb.enabled && !mb.live && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.live = true;
                Call(mb, "OnEnable", null);
            }
        }

        internal static void Added(MonoBehaviour mb)
        {
            if (!building && !mb.gameObject.asset && mb.gameObject.activeInHierarchy) Wake(mb);
        }

        static void DestroyQueued()
        {
            while (toDestroy.Count > 0)
            {
                Object o = toDestroy[0];
                toDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        /// <summary>
        /// Destroying sends OnDisable but never OnDestroy, which Unity sends to a destroyed
        /// behaviour that has awoken.
        /// </summary>
        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) Activation(go, false);
                Remove(go);
                go.transform.parent = null;
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb && mb.live) Call(mb, "OnDisable", null);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Remove(GameObject go)
        {
            foreach (Transform child in go.transform.children) Remove(child.gameObject);
            foreach (Component c in go.components) c.destroyed = true;
            go.destroyed = true;
            objects.Remove(go);
        }

        // Unity's serializer gives empty arrays and lists in place of null
        internal static void Serialize(Component c)
        {
            for (Type t = c.GetType(); t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (!Serialized(f) || f.GetValue(c) != null) continue;
                    if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                    else if (typeof(IList).IsAssignableFrom(f.FieldType)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
                }
            }
        }

        static bool Serialized(FieldInfo f) => !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))
            || f.DeclaringType.Assembly == typeof(Object).Assembly);

        // Instantiate: a copy of the whole hierarchy whose references inside it point into the copy
        internal static GameObject Clone(GameObject original, Vector3? position = null, Quaternion? rotation = null)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(original, null, map);
            copy.name = original.name + "(Clone)";
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation.Value;
            }
            foreach (KeyValuePair<Object, Object> kv in map)
            {
                if (!(kv.Key is Component) || kv.Key is Transform) continue;
                for (Type t = kv.Key.GetType(); t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(Fields))
                    {
                        if (Serialized(f)) f.SetValue(kv.Value, Remap(f.GetValue(kv.Key), map));
                    }
                }
            }
            if (copy.activeInHierarchy) Activation(copy, true);
            return copy;
        }

        static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name);
            copy.tag = original.tag;
            copy.activeSelfValue = original.activeSelfValue;
            if (original.transform is RectTransform) copy.AddComponent<RectTransform>();
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component c in original.components)
            {
                if (c is Transform) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType());
                n.gameObject = copy;
                copy.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in original.transform.children) CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (value is Array a)
            {
                Array b = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++) b.SetValue(Remap(a.GetValue(i), map), i);
                return b;
            }
            if (value is IList list)
            {
                IList n = (IList)Activator.CreateInstance(value.GetType());
                foreach (object e in list) n.Add(Remap(e, map));
                return n;
            }
            return value;
        }

        // rigidbodies move by their velocities, fall, rest on the static colliders and slow down there
        static void PhysicsStep(float dt)
        {
            // Physics here knows only BoxColliders. A falling body is lifted onto a bodiless,
            // non-trigger box it overlaps once its middle is at or above that box's top, and there
            // it loses 6 units per second of horizontal speed each second. Bodies never push one
            // another or bounce, unlike Unity's physics, which resolves contacts between all
            // colliders.
            List<BoxCollider> colliders = Enabled<BoxCollider>();
            int n = colliders.Count;
            Vector3[] min = new Vector3[n], max = new Vector3[n];
            Rigidbody[] bodies = new Rigidbody[n];
            for (int i = 0; i < n; i++)
            {
                bodies[i] = colliders[i].attachedRigidbody;
                colliders[i].transform.Bounds(colliders[i].center, colliders[i].size, out min[i], out max[i]);
            }
            for (int i = 0; i < n; i++)
            {
                Rigidbody rb = bodies[i];
                if (rb == null || rb.isKinematic || colliders[i].isTrigger || rb.GetComponent<BoxCollider>() != colliders[i]) continue;
                Transform t = rb.transform;
                if (rb.useGravity) rb.velocity += new Vector3(0, -9.81f * dt, 0);
                t.position += rb.velocity * dt;
                if (rb.angularVelocity.sqrMagnitude > 0)
                {
                    t.rotation = Quaternion.AngleAxis(rb.angularVelocity.magnitude * dt * Mathf.Rad2Deg, rb.angularVelocity) * t.rotation;
                }
                t.Bounds(colliders[i].center, colliders[i].size, out min[i], out max[i]);
                for (int j = 0; j < n && rb.useGravity; j++)
                {
                    if (bodies[j] != null || colliders[j].isTrigger || max[i].x <= min[j].x || min[i].x >= max[j].x
                        || max[i].z <= min[j].z || min[i].z >= max[j].z || min[i].y >= max[j].y || (min[i].y + max[i].y) / 2 < max[j].y) continue;
                    t.position += new Vector3(0, max[j].y - min[i].y, 0);
                    Vector3 v = rb.velocity, flat = new Vector3(v.x, 0, v.z);
                    float speed = flat.magnitude;
                    flat = speed > 0 ? flat * (Math.Max(0, speed - 6f * dt) / speed) : flat;
                    rb.velocity = new Vector3(flat.x, Math.Max(0, v.y), flat.z);
                    t.Bounds(colliders[i].center, colliders[i].size, out min[i], out max[i]);
                }
            }
            HashSet<(BoxCollider, BoxCollider)> now = new HashSet<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    Rigidbody a = bodies[i], b = bodies[j];
                    bool trigger = colliders[i].isTrigger || colliders[j].isTrigger;
                    if (a == null && b == null || (object)a == b) continue;
                    if (!trigger && (a == null || a.isKinematic) && (b == null || b.isKinematic)) continue;
                    if (max[i].x <= min[j].x || min[i].x >= max[j].x || max[i].y <= min[j].y || min[i].y >= max[j].y
                        || max[i].z <= min[j].z || min[i].z >= max[j].z) continue;
                    now.Add((colliders[i], colliders[j]));
                    if (touching.Contains((colliders[i], colliders[j]))) continue;
                    GameObject x = colliders[i].gameObject, y = colliders[j].gameObject;
                    if (trigger)
                    {
                        Send(x, "OnTriggerEnter", colliders[j]);
                        Send(y, "OnTriggerEnter", colliders[i]);
                    }
                    else
                    {
                        Send(x, "OnCollisionEnter", new Collision { gameObject = y });
                        Send(y, "OnCollisionEnter", new Collision { gameObject = x });
                    }
                }
            }
            // Only OnTriggerEnter and OnCollisionEnter are sent, once when a pair starts to
            // overlap; Unity also sends the Stay and Exit messages.
            touching = now;
        }
    }
}
