// Stand-in for the Unity engine's player loop, coroutines and object copying, written for this
// project: no registry serves Unity. EngineLoop.Step is the stand-in's own call that runs one frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>
        /// One frame: Time, Start, Update, coroutines, LateUpdate, then the deferred destroys.
        /// </summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            foreach (var behaviour in Scene.ActiveBehaviours())
            {
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
            }
            Scene.ActiveBehaviours().ForEach(behaviour => behaviour.Send("Update"));
            foreach (var coroutine in Scene.coroutines.ToList())
            {
                if (coroutine.owner == null || !coroutine.owner.gameObject.activeInHierarchy)
                {
                    coroutine.done = true;
                }
                if (!coroutine.done && coroutine.frame < Time.frameCount && coroutine.Ready())
                {
                    coroutine.Advance();
                }
            }
            Scene.coroutines.RemoveAll(coroutine => coroutine.done);
            Scene.ActiveBehaviours().ForEach(behaviour => behaviour.Send("LateUpdate"));
            var queue = Scene.destroyQueue.ToList();
            Scene.destroyQueue.Clear();
            queue.ForEach(Object.DestroyImmediate);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal bool done;
        internal int frame;
        private readonly IEnumerator routine;
        private object waitFor;
        private float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Ready()
        {
            switch (waitFor)
            {
                case WaitForSeconds _:
                    return Time.time >= resumeTime - 0.0001f;
                case AsyncOperation operation:
                    return operation.isDone;
                case Coroutine nested:
                    return nested.done;
                default:
                    return true;
            }
        }

        internal void Advance()
        {
            frame = Time.frameCount;
            try
            {
                done = !routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                done = true;
            }
            waitFor = done ? null : routine.Current;
            if (waitFor is WaitForSeconds wait)
            {
                resumeTime = Time.time + wait.seconds;
            }
            else if (waitFor is IEnumerator nested)
            {
                waitFor = owner.StartCoroutine(nested);
            }
        }
    }

    internal static class Scene
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static bool buildingAsset;
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private const BindingFlags declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static List<MonoBehaviour> ActiveBehaviours()
        {
            return objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>())
                .Where(behaviour => behaviour.enabled && behaviour.awoken).ToList();
        }

        /// <summary>
        /// A message is a method of that name on the class or its bases, whatever its access.
        /// </summary>
        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (!messages.TryGetValue((type, name), out MethodInfo found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethods(declared).FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                }
                messages[(type, name)] = found;
            }
            return found;
        }

        internal static void Walk(GameObject go, Func<GameObject, bool> enter, Action<GameObject> visit)
        {
            if (!enter(go))
            {
                return;
            }
            visit(go);
            foreach (Transform child in go.transform)
            {
                Walk(child.gameObject, enter, visit);
            }
        }

        /// <summary>
        /// Sends Awake, OnEnable and OnDisable to whatever became active or inactive under go.
        /// </summary>
        internal static void Sync(GameObject go)
        {
            Walk(go, node => true, node =>
            {
                bool active = !node.isAsset && node.activeInHierarchy;
                if (active == node.wasActive)
                {
                    return;
                }
                node.wasActive = active;
                foreach (var behaviour in node.components.OfType<MonoBehaviour>().ToList())
                {
                    if (active)
                    {
                        behaviour.Activate();
                    }
                    else if (behaviour.enabled && behaviour.awoken)
                    {
                        behaviour.Send("OnDisable");
                    }
                }
            });
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.isDestroyed)
            {
                return;
            }
            var all = new List<GameObject>();
            Walk(go, node => true, all.Add);
            foreach (var node in all)
            {
                node.components.OfType<MonoBehaviour>().ToList().ForEach(DestroyComponent);
            }
            go.transform.SetParentWithoutSync(null, false);
            foreach (var node in all)
            {
                node.isDestroyed = true;
                node.components.ForEach(component => component.isDestroyed = true);
                objects.Remove(node);
            }
        }

        internal static void DestroyComponent(Component component)
        {
            if (component is MonoBehaviour behaviour && behaviour.awoken)
            {
                if (behaviour.enabled && behaviour.gameObject.wasActive)
                {
                    behaviour.Send("OnDisable");
                }
                behaviour.Send("OnDestroy");
            }
            component.isDestroyed = true;
            // A Transform is marked destroyed but stays in the component list. Unity refuses to
            // destroy a Transform on its own: it logs an error and leaves the Transform alive.
            if (!(component is Transform))
            {
                component.gameObject.components.Remove(component);
            }
        }

        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            copy.SetActiveWithoutSync(source.activeSelf);
            copy.tag = source.tag;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source.components.Skip(1))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.gameObject = copy;
                copy.components.Add(clone);
                map[component] = clone;
            }
            CopySerializedFields(source.transform, copy.transform, map);
            foreach (Transform child in source.transform)
            {
                CloneTree(child.gameObject, map).transform.SetParentWithoutSync(copy.transform, false);
            }
            return copy;
        }

        /// <summary>
        /// Copies what Unity serializes: public or [SerializeField] fields (the transform's state as
        /// well), with references into the copied hierarchy pointed at the copy.
        /// </summary>
        internal static void CopySerializedFields(object source, object target, Dictionary<Object, Object> map)
        {
            if (source is Transform from && target is Transform to)
            {
                // Only local position, scale, Euler angles and sizeDelta carry over to the copy,
                // while Unity's Instantiate copies all of the transform's serialized state,
                // anchors and pivot included.
                to.localPosition = from.localPosition;
                to.localScale = from.localScale;
                to.localEulerAngles = from.localEulerAngles;
                ((RectTransform)to).sizeDelta = ((RectTransform)from).sizeDelta;
                return;
            }
            foreach (FieldInfo field in SerializedFields(source.GetType()))
            {
                field.SetValue(target, CopyValue(field.GetValue(source), map));
            }
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(declared))
                {
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsInitOnly
                        && !field.IsDefined(typeof(NonSerializedAttribute)) && IsSerializable(field.FieldType))
                    {
                        yield return field;
                    }
                }
            }
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsArray)
            {
                return IsSerializable(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(type.GetGenericArguments()[0]);
            }
            // Any value type passes, and arrays or lists nest to any depth. Unity serializes a
            // custom struct only when it is marked [Serializable], and it does not serialize
            // arrays or lists of arrays or lists.
            return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && !type.IsGenericType);
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                case string _:
                    return value;
                case Array array:
                    var arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return arrayCopy;
                case IList list:
                    var listCopy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list)
                    {
                        listCopy.Add(CopyValue(item, map));
                    }
                    return listCopy;
            }
            if (value.GetType().IsValueType)
            {
                return value;
            }
            object copy = Activator.CreateInstance(value.GetType(), true);
            CopySerializedFields(value, copy, map);
            return copy;
        }
    }
}
