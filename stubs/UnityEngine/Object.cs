// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform), written for this project: no registry serves Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool isDestroyed;
        private string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.isDestroyed;
            bool bNull = ReferenceEquals(b, null) || b.isDestroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object obj)
        {
            return obj != null;
        }

        public override bool Equals(object other)
        {
            // Only reference equality is used here. Unity's Equals uses the same null-aware
            // comparison as ==, so a destroyed object equals null there.
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Only the name is returned here, while Unity's Object.ToString adds the type in
            // parentheses after the name.
            return name;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Instantiate(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = Scene.CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    Scene.CopySerializedFields(pair.Key, pair.Value, map);
                }
            }
            if (parent != null)
            {
                copy.transform.SetParentWithoutSync(parent, worldPositionStays);
            }
            Scene.Sync(copy);
            return (T)map[original];
        }

        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                Scene.destroyQueue.Add(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj is GameObject go)
            {
                Scene.DestroyGameObject(go);
            }
            else if (obj is Component component && obj != null)
            {
                Scene.DestroyComponent(component);
            }
        }

        /// <summary>
        /// This does nothing in this stub. Unity moves the root object into a scene that is kept
        /// when other scenes load.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var gameObjects = Scene.objects.Where(go => go.activeInHierarchy);
            if (typeof(T) == typeof(GameObject))
            {
                return gameObjects.Cast<T>().ToArray();
            }
            return gameObjects.SelectMany(go => go.components).OfType<T>().ToArray();
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver,
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool isAsset = Scene.buildingAsset;
        internal bool wasActive;
        private bool active = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            // Every GameObject gets a RectTransform here, while Unity gives a plain Transform
            // unless a RectTransform is asked for.
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            if (!isAsset)
            {
                Scene.objects.Add(this);
                Scene.Sync(this);
            }
        }

        public Transform transform { get; }
        /// <summary>
        /// Any string is accepted as a tag here, while Unity's setter throws for a tag not defined
        /// in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return !isDestroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            active = value;
            Scene.Sync(this);
        }

        internal void SetActiveWithoutSync(bool value)
        {
            active = value;
            wasActive = false;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Scene.Walk(this, go => includeInactive || go.activeInHierarchy, go => result.AddRange(go.components.OfType<T>()));
            return result.ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            // Only the first type of each RequireComponent is added here, while Unity adds every
            // type the attribute names, up to three.
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.m_Type0) == null)
                {
                    AddComponent(require.m_Type0);
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (wasActive && component is MonoBehaviour behaviour)
            {
                behaviour.Activate();
            }
            return component;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                MethodInfo method = Scene.FindMessage(behaviour.GetType(), methodName);
                if (method != null)
                {
                    received = true;
                    method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { value });
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObject.GetComponent(type);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            gameObject.SendMessage(methodName, value, options);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            gameObject.SendMessage(methodName, null, options);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (gameObject.wasActive && this is MonoBehaviour behaviour && behaviour.awoken)
                {
                    behaviour.Send(value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            Scene.coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }

        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            if (enabled && gameObject.wasActive && !isDestroyed)
            {
                Send("OnEnable");
            }
        }

        internal void Send(string message)
        {
            MethodInfo method = Scene.FindMessage(GetType(), message);
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(GetType().Name + "." + message + ": " + e.InnerException);
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }
        public Transform parent { get; private set; }

        public Vector3 position
        {
            // World position is the parent's position plus the local one, ignoring the parents'
            // rotation and scale, both of which Unity applies.
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform Find(string n)
        {
            // Only a direct child's name is matched here, while Unity's Transform.Find also takes
            // a path with slashes to reach deeper children.
            return children.FirstOrDefault(child => child.name == n);
        }

        public int GetSiblingIndex()
        {
            // A root object gives 0 here, while Unity gives its index among the scene's root
            // objects.
            return parent == null ? 0 : parent.children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            if (parent != null)
            {
                parent.children.Remove(this);
                parent.children.Insert(Math.Clamp(index, 0, parent.children.Count), this);
            }
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            SetParentWithoutSync(newParent, worldPositionStays);
            Scene.Sync(gameObject);
        }

        internal void SetParentWithoutSync(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        public Vector2 anchoredPosition
        {
            // This is just localPosition, ignoring anchors and pivot, while Unity measures it from
            // the anchors' reference point.
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect
        {
            // The rectangle is centred as if the pivot were always in the middle, while Unity
            // places it by the actual pivot.
            get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); }
        }
    }
}
