// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): objects, frame loop, input and raycasts as the game's scripts use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>The frame loop: one Tick is one frame of 1/30 s.</summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 30f;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static IEnumerable<GameObject> Roots => roots.ToArray();

        /// <summary>
        /// Each frame sends only Start and Update, then steps coroutines and tweens. Unity also
        /// sends OnEnable, FixedUpdate and LateUpdate, which this loop never calls.
        /// </summary>
        public static void Tick()
        {
            Time.frameCount++;
            Input.BeginFrame();
            foreach (var b in behaviours.ToArray())
            {
                if (b.awoken && !b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    if (b.Message("Start") is IEnumerator routine) b.StartCoroutine(routine);
                }
            }
            foreach (var b in behaviours.ToArray())
            {
                if (b.started && b.isActiveAndEnabled) b.Message("Update");
            }
            foreach (var c in coroutines.ToArray()) c.Step();
            coroutines.RemoveAll(c => c.done);
            DG.Tweening.DOTween.Step(FrameTime);
            FlushDestroyed();
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameTime); i++) Tick();
        }

        /// <summary>Unloads everything, as leaving a scene does, and clears all static state.</summary>
        public static void Reset()
        {
            while (roots.Count > 0)
            {
                foreach (var root in roots.ToArray()) Object.Destroy(root);
                FlushDestroyed();
            }
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            DG.Tweening.DOTween.Clear();
            Resources.registered.Clear();
            PlayerPrefs.values.Clear();
            Camera.cameras.Clear();
            Input.Clear();
            EventSystem.Clear();
            Billing.Store.Clear();
            Ads.RewardedVideo.Clear();
            // The generator is reseeded with a fixed seed on every reset, so Random gives the same
            // sequence each run.
            Random.state = new System.Random(1);
            Time.frameCount = 0;
            Debug.lines.Clear();
        }

        internal static void Wake(GameObject go)
        {
            var all = new List<MonoBehaviour>();
            Collect(go, all);
            foreach (var b in all)
            {
                if (!b.awoken && b.gameObject.activeInHierarchy)
                {
                    b.awoken = true;
                    b.Message("Awake");
                }
            }
        }

        static void Collect(GameObject go, List<MonoBehaviour> all)
        {
            if (!go.activeSelf) return;
            all.AddRange(go.components.OfType<MonoBehaviour>());
            foreach (var child in go.transform.children.ToArray()) Collect(child.gameObject, all);
        }

        /// <summary>Every active object in scene order: roots in order, each tree depth first.</summary>
        public static IEnumerable<GameObject> SceneOrder()
        {
            var list = new List<GameObject>();
            foreach (var root in roots.ToArray()) Walk(root, list);
            return list;
        }

        static void Walk(GameObject go, List<GameObject> list)
        {
            if (!go.activeInHierarchy) return;
            list.Add(go);
            foreach (var child in go.transform.children.ToArray()) Walk(child.gameObject, list);
        }

        static void FlushDestroyed()
        {
            while (destroyQueue.Count > 0)
            {
                var batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                go.transform.SetParent(null);
                roots.Remove(go);
                MarkDestroyed(go);
            }
            else if (o is Component c)
            {
                c.go.components.Remove(c);
                DestroyComponent(c);
            }
            else o.destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (var c in go.components.ToArray()) DestroyComponent(c);
            foreach (var child in go.transform.children.ToArray()) MarkDestroyed(child.gameObject);
        }

        static void DestroyComponent(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour b)
            {
                behaviours.Remove(b);
                if (b.awoken) b.Message("OnDestroy");
            }
        }

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null) break;
            }
            return messages[(type, name)] = found;
        }

        internal static object Call(MethodInfo method, object target, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                return null;
            }
        }
    }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string _name;

        public virtual string name { get => _name; set => _name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object o)
        {
            if (o) Engine.destroyQueue.Add(o);
        }

        /// <summary>Clones the tree under the parent and remaps every reference into the tree to the clone.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original is GameObject g ? g : ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            }
            clone.transform.SetParent(parent);
            if (clone.activeInHierarchy) Engine.Wake(clone);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, false) { active = source.activeSelf };
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localScale = source.transform.localScale;
            clone.transform.localEulerAngles = source.transform.localEulerAngles;
            ((RectTransform)clone.transform).sizeDelta = ((RectTransform)source.transform).sizeDelta;
            foreach (var c in source.components)
            {
                if (c is Transform) continue;
                map[c] = clone.Attach((Component)Activator.CreateInstance(c.GetType()), false);
            }
            foreach (var child in source.transform.children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(clone.transform);
            }
            return clone;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    // A non-public field is copied whenever its declaring type is in the same
                    // assembly as this Object class, with or without SerializeField. Unity copies
                    // a private field only when it carries SerializeField.
                    if (f.IsPublic || t.Assembly == typeof(Object).Assembly)
                        f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var clone) ? clone : o;
                case UnityEventBase e:
                    return e.CloneWith(o => (Object)Remap(o, map));
                case Array a when typeof(Object).IsAssignableFrom(a.GetType().GetElementType()):
                    var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                    return copy;
                // A List or any other non-array collection comes back as the same instance, so the
                // clone shares it with the original. Unity gives the clone its own copy of a
                // serialized list.
                default:
                    return value;
            }
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool active = true;
        [NonSerialized] internal bool inScene;

        public Transform transform { get; }

        public GameObject(string name = "New Game Object") : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            // Every object gets a RectTransform here, so the RectTransform casts in cloning and
            // raycasting cannot fail. In Unity a plain Transform is the default, and only UI
            // objects carry a RectTransform.
            transform = new RectTransform();
            Attach(transform, false);
            if (inScene)
            {
                this.inScene = true;
                Engine.roots.Add(this);
            }
        }

        public GameObject gameObject => this;
        public bool activeSelf => active;

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !active) return false;
                var parent = transform.parent;
                return parent == null ? inScene : parent.gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// Activation can lead only to Awake here; no OnEnable or OnDisable is sent, unlike Unity.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (value && activeInHierarchy) Engine.Wake(this);
        }

        internal Component Attach(Component c, bool wake)
        {
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour b)
            {
                Engine.behaviours.Add(b);
                if (wake && activeInHierarchy)
                {
                    b.awoken = true;
                    b.Message("Awake");
                }
            }
            if (c is Camera cam) Camera.cameras.Add(cam);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)Attach((Component)Activator.CreateInstance(typeof(T)), true);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Gather(this, includeInactive, list);
            return list.ToArray();
        }

        static void Gather<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.components.OfType<T>());
            foreach (var child in go.transform.children) Gather(child.gameObject, includeInactive, list);
        }

        /// <summary>
        /// Inactive ancestors are searched too, unlike Unity's GetComponentInParent, which by
        /// default skips components on inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        /// <summary>A name or a path from a root; active objects only.</summary>
        public static GameObject Find(string name)
        {
            if (!name.Contains('/')) return Engine.SceneOrder().FirstOrDefault(g => g.name == name);
            string[] parts = name.Split('/', 2);
            GameObject root = Engine.roots.FirstOrDefault(r => r.name == parts[0] && r.activeInHierarchy);
            Transform found = root == null ? null : root.transform.Find(parts[1]);
            return found != null && found.gameObject.activeInHierarchy ? found.gameObject : null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && !destroyed && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            c.Step();
            return c;
        }

        internal object Message(string name)
        {
            var method = Engine.FindMessage(GetType(), name);
            if (method == null) return null;
            try
            {
                return Engine.Call(method, this, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        int lastFrame = -1;
        float resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Step()
        {
            if (done || lastFrame == Time.frameCount) return;
            if (!owner || !owner.gameObject.activeInHierarchy)
            {
                done = true;
                return;
            }
            if (Time.time + 0.001f < resumeAt) return;
            lastFrame = Time.frameCount;
            try
            {
                while (stack.Count > 0)
                {
                    var top = stack.Peek();
                    if (!top.MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                    if (top.Current is IEnumerator nested)
                    {
                        stack.Push(nested);
                        continue;
                    }
                    // A yielded Coroutine is not waited for; anything other than WaitForSeconds or
                    // an IEnumerator resumes on the next frame. Unity waits until a yielded
                    // Coroutine has finished.
                    resumeAt = top.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            done = true;
        }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [NonSerialized] Transform _parent;
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }

        public Transform parent { get => _parent; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => _parent == null ? 0 : _parent.children.IndexOf(this);
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        /// <summary>
        /// The local position is kept, so the world position moves with the new parent. Unity's
        /// one-argument SetParent keeps the world position and adjusts the local one instead.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            if (_parent != null) _parent.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            _parent = newParent;
            if (newParent != null) newParent.children.Add(this);
            else if (gameObject.inScene && !gameObject.destroyed) Engine.roots.Add(gameObject);
        }

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 position
        {
            // Rotation is ignored: the parent's lossy scale stretches the local offset, but
            // localEulerAngles never turns it, unlike Unity. Example: a parent at (10, 0) with
            // scale 2 and a child at local (1, 1) gives (12, 2).
            get => _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition);
            set
            {
                if (_parent == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 d = value - _parent.position, s = _parent.lossyScale;
                localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }

        /// <summary>A path of child names, inactive children included.</summary>
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        /// <summary>
        /// Here anchoredPosition is simply the x and y of localPosition; in Unity it is measured
        /// from the anchors and can differ from localPosition.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
    }

    public class Camera : Behaviour
    {
        internal static readonly List<Camera> cameras = new List<Camera>();
        /// <summary>
        /// This gives the first camera not yet destroyed, whether enabled or not and whatever its
        /// tag. Unity's Camera.main looks for an enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => cameras.FirstOrDefault(c => c);
        /// <summary>Screen and world share units.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class Canvas : Behaviour { }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
    }

    public class ParticleSystem : Component
    {
        public void Play() => Debug.Log("particle " + name);
        public void Stop() => Debug.Log("particle stop " + name);
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        /// <summary>
        /// This turns false only through Stop, because a clip never ends here. In Unity, isPlaying
        /// turns false when a non-looping clip finishes.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Debug.Log("music " + clip.name);
        }

        public void Stop()
        {
            if (!isPlaying) return;
            isPlaying = false;
            Debug.Log("music stop " + clip.name);
        }

        public void PlayOneShot(AudioClip sound, float volumeScale = 1)
        {
            isPlaying = true;
            Debug.Log("sound " + sound.name);
        }
    }

    public class Collider2D : Behaviour
    {
        protected virtual Vector2 Size => Vector2.zero;

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, Vector3.Scale(new Vector3(Math.Abs(s.x), Math.Abs(s.y), 0), Size));
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            var b = bounds;
            return isActiveAndEnabled && b.size.x > 0 && b.size.y > 0 && b.Contains(point);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        protected override Vector2 Size => size;
    }

    /// <summary>A 3D box that a CharacterController lands on.</summary>
    public class BoxCollider : Behaviour
    {
        public Vector3 size = Vector3.one;
    }

    public class CharacterController : Behaviour
    {
        public bool isGrounded { get; private set; }

        /// <summary>Moves by motion, landing on the top of any box the feet pass through going down.</summary>
        public void Move(Vector3 motion)
        {
            // Walls and ceilings never block, box depth along z and the controller's own size are
            // ignored, and nothing is returned, whereas Unity's Move returns CollisionFlags.
            Vector3 from = transform.position, to = from + motion;
            isGrounded = false;
            if (motion.y <= 0)
            {
                foreach (var box in Engine.SceneOrder().Select(g => g.GetComponent<BoxCollider>()).Where(b => b != null && b.enabled))
                {
                    Vector3 s = box.transform.lossyScale, c = box.transform.position;
                    float half = Math.Abs(s.x * box.size.x) / 2, top = c.y + Math.Abs(s.y * box.size.y) / 2;
                    if (Math.Abs(to.x - c.x) <= half && from.y >= top - 0.01f && to.y <= top)
                    {
                        to.y = top;
                        isGrounded = true;
                    }
                }
            }
            transform.position = to;
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        /// <summary>Registers an asset by path; a registered GameObject is a prefab, outside the scene.</summary>
        public static void Register(string path, Object asset)
        {
            registered[path] = asset;
            if (asset is GameObject go)
            {
                Engine.roots.Remove(go);
                go.inScene = false;
            }
        }

        /// <summary>A Sprite or AudioClip that is not registered is a blank placeholder named after its path.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (registered.TryGetValue(path, out var asset)) return asset as T;
            if (typeof(T) != typeof(Sprite) && typeof(T) != typeof(AudioClip)) return null;
            var blank = (T)Activator.CreateInstance(typeof(T));
            blank.name = path;
            return blank;
        }
    }

    public static class Debug
    {
        /// <summary>Every line logged since the last Engine.Reset.</summary>
        public static readonly List<string> lines = new List<string>();

        public static void Log(object message)
        {
            var line = message?.ToString();
            lines.Add(line);
            Console.WriteLine(line);
        }

        public static void LogException(Exception e) => Log("exception " + e);
    }

    public static class Time
    {
        public static int frameCount { get; internal set; }
        /// <summary>
        /// Time advances in exact steps of 1/30 s, so after 45 ticks it reads 1.5. Unity's
        /// Time.time and deltaTime follow measured frame times instead.
        /// </summary>
        public static float time => frameCount * Engine.FrameTime;
        public static float deltaTime => Engine.FrameTime;
    }

    public enum KeyCode { A, Q }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        public static Vector3 mousePosition;

        /// <summary>The key reads as down for the next frame.</summary>
        public static void PressKey(KeyCode key) => pressed.Add(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        internal static void BeginFrame()
        {
            down.Clear();
            down.UnionWith(pressed);
            pressed.Clear();
        }

        internal static void Clear()
        {
            pressed.Clear();
            down.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory, and Engine.Reset wipes them. Unity's PlayerPrefs keep values
        /// between runs and also hold floats and strings.
        /// </summary>
        internal static readonly Dictionary<string, int> values = new Dictionary<string, int>();
        public static void SetInt(string key, int value) => values[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) ? v : defaultValue;
    }

    public static class Random
    {
        internal static System.Random state = new System.Random(1);
        public static int Range(int min, int max) => state.Next(min, max);
        /// <summary>
        /// NextDouble stays below 1, so max itself is never returned, unlike Unity's float Range,
        /// which includes both ends.
        /// </summary>
        public static float Range(float min, float max) => min + (float)state.NextDouble() * (max - min);
    }

    public static class Mathf
    {
        public static float Clamp01(float v) => Math.Clamp(v, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * t;
    }

    public class SpaceAttribute : Attribute { }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => $"({x:0.##}, {y:0.##})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        /// <summary>
        /// Only x and y are printed; Unity's Vector3.ToString also prints z.
        /// </summary>
        public override string ToString() => $"({x:0.##}, {y:0.##})";
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1, 1);
        public static Color clear => new Color(0, 0, 0, 0);
        public static Color Lerp(Color x, Color y, float t) => new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Vector2 position { get => new Vector2(x, y); set { x = value.x; y = value.y; } }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        /// <summary>
        /// The z axis is ignored, so a point at any depth within the x and y extents counts as
        /// inside. Unity's Bounds.Contains checks all three axes.
        /// </summary>
        public bool Contains(Vector3 p) => Math.Abs(p.x - center.x) <= size.x / 2 && Math.Abs(p.y - center.y) <= size.y / 2;
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public float fillAmount = 1;
        public bool raycastTarget = true;

        /// <summary>Placeholder sprites have no size of their own, so the rect keeps its size.</summary>
        public void SetNativeSize() { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>A call set in the Inspector: a target, a method name and an optional object argument.</summary>
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public Object argument;
    }

    public abstract class UnityEventBase
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();

        public void AddPersistentListener(Object target, string methodName, Object argument = null) =>
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });

        /// <summary>A copy with the persistent calls remapped; runtime listeners are not copied.</summary>
        internal UnityEventBase CloneWith(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            copy.persistentCalls = persistentCalls.Select(c => new PersistentCall { target = remap(c.target), methodName = c.methodName, argument = c.argument == null ? null : remap(c.argument) }).ToList();
            return copy;
        }

        protected void InvokePersistent(object[] eventArgs)
        {
            foreach (var call in persistentCalls.ToArray())
            {
                if (!call.target) continue;
                var methods = call.target.GetType().GetMethods().Where(m => m.Name == call.methodName).ToArray();
                var args = call.argument != null ? new object[] { call.argument } : eventArgs;
                var method = methods.FirstOrDefault(m => m.GetParameters().Length == args.Length && args.Zip(m.GetParameters(), (a, p) => a == null || p.ParameterType.IsInstanceOfType(a)).All(ok => ok))
                             ?? methods.First(m => m.GetParameters().Length == 0);
                Engine.Call(method, call.target, method.GetParameters().Length == 0 ? null : args);
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (var l in listeners.ToArray()) l();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0) => InvokePersistent(new object[] { arg0 });
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public enum EventTriggerType { PointerDown, PointerUp, Drag }

    /// <summary>Passes pointer down, drag and up to the calls set in its entries.</summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData data)
        {
            foreach (var entry in triggers) if (entry.eventID == id) entry.callback.Invoke(data);
        }

        public void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);
        public void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
    }

    /// <summary>One pointer: raycasts the topmost hit and sends it the pointer events, as Unity's input module does.</summary>
    public static class EventSystem
    {
        static GameObject pressed, dragged;
        static bool dragging;

        internal static void Clear()
        {
            pressed = dragged = null;
            dragging = false;
        }

        /// <summary>The topmost object under the point: canvas objects above world objects, later ones above earlier.</summary>
        public static GameObject Raycast(Vector2 point)
        {
            GameObject best = null;
            bool bestOnCanvas = false;
            foreach (var go in Engine.SceneOrder())
            {
                if (!Hit(go, point)) continue;
                bool onCanvas = go.GetComponentInParent<Canvas>() != null;
                if (best == null || onCanvas || !bestOnCanvas)
                {
                    best = go;
                    bestOnCanvas = onCanvas;
                }
            }
            return best;
        }

        static bool Hit(GameObject go, Vector2 point)
        {
            var image = go.GetComponent<Image>();
            if (image != null && image.enabled && image.raycastTarget)
            {
                var t = (RectTransform)go.transform;
                Vector3 s = t.lossyScale;
                // The rect is taken as centred on the transform's position, with no pivot or
                // anchors, whereas Unity places the rect by its pivot.
                var b = new Bounds(t.position, new Vector3(Math.Abs(t.sizeDelta.x * s.x), Math.Abs(t.sizeDelta.y * s.y)));
                if (b.size.x > 0 && b.size.y > 0 && b.Contains(point)) return true;
            }
            return go.components.OfType<Collider2D>().Any(c => c.OverlapPoint(point));
        }

        static GameObject HandlerOf<T>(GameObject go)
        {
            for (var t = go?.transform; t != null; t = t.parent)
            {
                if (t.gameObject.components.Any(c => c is T && (!(c is Behaviour b) || b.enabled))) return t.gameObject;
            }
            return null;
        }

        static void Send<T>(GameObject go, Vector2 point, Action<T, PointerEventData> call)
        {
            if (go == null) return;
            var data = new PointerEventData { position = point };
            // Handlers on the object are called whether enabled or not. Unity's event system skips
            // components that are not active and enabled.
            foreach (var handler in go.components.OfType<T>().ToArray())
            {
                try
                {
                    call(handler, data);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        public static void PointerDown(Vector2 point)
        {
            Input.mousePosition = point;
            var hit = Raycast(point);
            pressed = HandlerOf<IPointerDownHandler>(hit) ?? HandlerOf<IPointerClickHandler>(hit);
            dragged = HandlerOf<IDragHandler>(hit);
            dragging = false;
            Send<IPointerDownHandler>(pressed, point, (h, d) => h.OnPointerDown(d));
        }

        public static void PointerMove(Vector2 point)
        {
            Input.mousePosition = point;
            // The first move after a press already starts the drag, with no threshold. Unity
            // begins a drag only once the pointer has moved past the event system's drag
            // threshold.
            if (dragged != null && !dragging)
            {
                dragging = true;
                Send<IBeginDragHandler>(dragged, point, (h, d) => h.OnBeginDrag(d));
            }
            Send<IDragHandler>(dragged, point, (h, d) => h.OnDrag(d));
        }

        public static void PointerUp(Vector2 point)
        {
            Input.mousePosition = point;
            Send<IPointerUpHandler>(pressed, point, (h, d) => h.OnPointerUp(d));
            if (!dragging && pressed != null && HandlerOf<IPointerClickHandler>(Raycast(point)) == pressed)
                Send<IPointerClickHandler>(pressed, point, (h, d) => h.OnPointerClick(d));
            if (dragging) Send<IEndDragHandler>(dragged, point, (h, d) => h.OnEndDrag(d));
            Clear();
        }
    }
}
