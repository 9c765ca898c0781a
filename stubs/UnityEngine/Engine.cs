// Stand-in for the Unity player itself (UnityEngine): not part of Unity's scripting API, but the
// few calls the player makes on its own, for the host program: register layers, tags and scenes
// (SceneManager.AddScene, LoadPending for the first), build prefabs, set a frame's input
// (Input.SetFrame), run one frame and ask whether the game quit (Application.quitRequested).
// A frame: FixedUpdate and one physics step (unless timeScale is 0), Update, coroutines and
// invokes, then destroyed objects go and a requested scene load happens. Messages are called by
// name, private ones too; an exception in one is logged and the frame goes on, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal sealed class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float due;
            internal float rate;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly HashSet<string> tags = new HashSet<string>();
        internal static readonly string[] layers = new string[32];
        internal static bool buildingPrefabs;
        internal static bool buildingScene;
        internal static int frameCount;
        private static double clock;

        // A new game: no objects, scenes, layers or tags; clocks at zero; input cleared.
        public static void Reset()
        {
            objects.Clear();
            doomed.Clear();
            coroutines.Clear();
            invokes.Clear();
            tags.Clear();
            tags.UnionWith(new[] { "Untagged", "MainCamera" });
            Array.Clear(layers);
            layers[0] = "Default";
            frameCount = 0;
            clock = 0;
            Time.time = Time.deltaTime = Time.unscaledTime = 0f;
            Time.timeScale = 1f;
            Random.generator = new System.Random(0);
            Input.SetFrame(Array.Empty<KeyCode>());
            Input.axes.Clear();
            Input.mousePosition = Vector3.zero;
            Application.quitRequested = false;
            SceneManager.Reset();
            Physics2D.touching.Clear();
        }

        public static void AddLayer(int layer, string name)
        {
            layers[layer] = name;
        }

        public static void AddTag(string tag)
        {
            tags.Add(tag);
        }

        // Objects made inside build are templates outside the scene: never updated.
        public static GameObject BuildPrefab(Func<GameObject> build)
        {
            buildingPrefabs = true;
            try
            {
                return build();
            }
            finally
            {
                buildingPrefabs = false;
            }
        }

        public static void RunFrame()
        {
            frameCount++;
            Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
            clock += Time.deltaTime;
            Time.time = (float)clock;
            Time.unscaledTime = frameCount * Time.fixedDeltaTime;
            if (Time.timeScale > 0f)
            {
                Broadcast("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
            }
            Broadcast("Update");
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutine.owner.destroyed || !coroutines.Contains(coroutine))
                {
                    coroutines.Remove(coroutine);
                }
                else if (coroutine.owner.gameObject.activeInHierarchy && coroutine.Due && !Step(coroutine))
                {
                    coroutines.Remove(coroutine);
                }
            }
            foreach (Invocation invocation in invokes.ToList())
            {
                if (invocation.owner.gameObject.activeInHierarchy && invokes.Contains(invocation) && Time.time >= invocation.due)
                {
                    invocation.due += invocation.rate;
                    Send(invocation.owner, invocation.method);
                }
            }
            doomed.ForEach(Remove);
            doomed.Clear();
            invokes.RemoveAll(i => i.owner.destroyed);
            SceneManager.LoadPending();
            Input.SetFrame(Array.Empty<KeyCode>());
        }

        // Replaces every scene object with what the scene's builder makes; Awake runs once the whole
        // scene is built, since the builder sets fields first, as the inspector does.
        internal static void Load(Action build)
        {
            objects.ToList().ForEach(Remove);
            coroutines.Clear();
            invokes.Clear();
            Physics2D.touching.Clear();
            buildingScene = true;
            try
            {
                build();
            }
            finally
            {
                buildingScene = false;
            }
            foreach (GameObject gameObject in objects.ToList())
            {
                Wake(gameObject);
            }
        }

        // Awake for the behaviours of an object that has gone live and active.
        internal static void Wake(GameObject gameObject)
        {
            if (gameObject.isTemplate || buildingScene || !gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            gameObject.transform.children.ToList().ForEach(c => Wake(c.gameObject));
        }

        internal static IEnumerable<MonoBehaviour> Behaviours()
        {
            return objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList().Where(Live);
        }

        private static bool Live(MonoBehaviour behaviour) => behaviour.enabled && behaviour.gameObject.activeInHierarchy;

        // Start runs for every new behaviour before the first FixedUpdate or Update of any.
        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.awoken && !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.started))
            {
                if (Live(behaviour))
                {
                    Send(behaviour, message);
                }
            }
        }

        internal static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        // Moves a coroutine on to its next yield; false when it has ended.
        internal static bool Step(Coroutine coroutine)
        {
            coroutine.lastFrame = frameCount;
            try
            {
                if (!coroutine.body.MoveNext())
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
            object current = coroutine.body.Current;
            coroutine.realtime = current is WaitForSecondsRealtime;
            coroutine.resumeAt = current switch
            {
                WaitForSeconds wait => Time.time + wait.seconds,
                WaitForSecondsRealtime wait => Time.unscaledTime + wait.seconds,
                _ => float.MinValue,
            };
            return true;
        }

        private static void Remove(GameObject gameObject)
        {
            foreach (Transform child in gameObject.transform.children.ToList())
            {
                Remove(child.gameObject);
            }
            gameObject.transform.parent?.children.Remove(gameObject.transform);
            gameObject.destroyed = true;
            gameObject.components.ForEach(c => c.destroyed = true);
            objects.Remove(gameObject);
        }

        // Copies a template or a live object: the hierarchy, then every component's fields (a
        // script's public and [SerializeField] ones), pointing references inside the original at
        // their copies.
        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = CloneHierarchy(original, null, copies);
            copy.name = original.name + "(Clone)";
            foreach (Component component in copies.Keys.OfType<Component>().Where(c => !(c is Transform)))
            {
                CopyFields(component, (Component)copies[component], copies);
            }
            return copy;
        }

        private static GameObject CloneHierarchy(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(original.name, original.transform.GetType());
            copy.layer = original.layer;
            copy.tag = original.tag;
            copy.SetActiveQuietly(original.activeSelf);
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (Component component in original.components.Where(c => !(c is Transform)))
            {
                copies[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType()));
            }
            foreach (Transform child in original.transform.children)
            {
                CloneHierarchy(child.gameObject, copy.transform, copies);
            }
            return copy;
        }

        private static void CopyFields(Component original, Component copy, Dictionary<Object, Object> copies)
        {
            for (Type type = original.GetType(); type != typeof(Component); type = type.BaseType)
            {
                bool script = type.Assembly != typeof(Engine).Assembly;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsNotSerialized || (script && !field.IsPublic && !field.IsDefined(typeof(SerializeField))))
                    {
                        continue;
                    }
                    object value = field.GetValue(original);
                    if (value is Object reference && copies.TryGetValue(reference, out Object mapped))
                    {
                        value = mapped;
                    }
                    field.SetValue(copy, value);
                }
            }
        }
    }
}
