// Stand-in for Unity's object model (UnityEngine): Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform and RectTransform. Objects live in the loaded scene (or, while the host
// builds prefabs, outside it as templates); the frame loop that drives them is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] private string objectName;
        [NonSerialized] internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject.name : objectName; }
            set
            {
                if (this is Component c)
                {
                    c.gameObject.name = value;
                }
                else
                {
                    objectName = value;
                }
            }
        }

        // Copies the object, its components' fields and its children; references inside the
        // original point at the copies. The copy goes live at once.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // The cast to GameObject turns a component original into null, whereas Unity copies
            // that component's game object and returns the matching component of the copy.
            GameObject copy = Engine.Clone(original as GameObject);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.Wake(copy);
            return copy as T;
        }

        // The game object goes at the end of the frame, as in Unity.
        public static void Destroy(Object obj)
        {
            // The cast throws InvalidCastException for a component, whereas Unity's Destroy
            // removes only that component from its game object.
            Engine.doomed.Add((GameObject)obj);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
        }

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aGone = ReferenceEquals(a, null) || a.destroyed;
            bool bGone = ReferenceEquals(b, null) || b.destroyed;
            return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override string ToString() => name;
    }

    public sealed class GameObject : Object
    {
        private string tagValue = "Untagged";
        private bool active = true;
        public int layer;
        public Transform transform;
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool isTemplate;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isTemplate = Engine.buildingPrefabs;
            transform = (Transform)Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            if (!isTemplate)
            {
                Engine.objects.Add(this);
            }
            foreach (Type type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(type);
            }
        }

        public string tag
        {
            get { return tagValue; }
            set
            {
                if (!Engine.tags.Contains(value))
                {
                    // Unity throws UnityException with this message; this stub throws
                    // InvalidOperationException instead.
                    throw new InvalidOperationException("Tag: " + value + " is not defined.");
                }
                tagValue = value;
            }
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            Engine.Wake(this);
        }

        internal void SetActiveQuietly(bool value)
        {
            active = value;
        }

        public bool CompareTag(string tag) => tagValue == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = Attach((Component)Activator.CreateInstance(type));
            Engine.Wake(this);
            return component;
        }

        internal Component Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // The object itself first, then its active children depth-first.
        public T GetComponentInChildren<T>()
        {
            // The object's own components are checked here even when it is inactive; Unity returns
            // a component only from an active game object.
            T found = GetComponent<T>();
            if (found != null)
            {
                return found;
            }
            foreach (Transform child in transform.children.Where(c => c.gameObject.activeSelf))
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        public T GetComponentInParent<T>()
        {
            T found = GetComponent<T>();
            return found != null || transform.parent == null ? found : transform.parent.gameObject.GetComponentInParent<T>();
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // An undefined tag gives null here, unlike Unity, which throws.
            return Engine.objects.FirstOrDefault(o => o.activeInHierarchy && o.CompareTag(tag));
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        public bool CompareTag(string tag) => owner.CompareTag(tag);
        public T GetComponent<T>() => owner.GetComponent<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here: changing it runs no OnEnable or OnDisable, as Unity's enabled
        /// property does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        // Runs to the first yield at once; the rest is resumed by the frame loop.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = this, body = routine };
            if (Engine.Step(coroutine))
            {
                Engine.coroutines.Add(coroutine);
            }
            return coroutine;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.coroutines.RemoveAll(c => c.body == routine);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, due = Time.time + time, rate = repeatRate });
        }

        public void CancelInvoke(string methodName)
        {
            Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        [NonSerialized] private Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
            set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        // Setting the parent keeps the world position and rotation, as in Unity.
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Transform GetChild(int index) => children[index];
    }

    public class RectTransform : Transform
    {
    }
}
