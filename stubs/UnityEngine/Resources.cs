// Stand-in for the Unity engine's Resources and AsyncOperation, written for this project: no
// registry serves Unity, and the engine's scenes and prefabs are not written. A sprite is a blank
// placeholder; a prefab is built from the component named by the path's last segment, or from the
// view file Resources/<path>.json, and its empty reference fields get children named after them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private readonly int startFrame = Time.frameCount;

        /// <summary>
        /// Done on the frame after the request.
        /// </summary>
        public bool isDone
        {
            get { return Time.frameCount > startFrame; }
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            // The asset is loaded at once when asked. Only isDone waits, turning true on the frame
            // after.
            return new ResourceRequest { asset = Load<T>(path) };
        }

        private static Object Load(string path, Type type)
        {
            string lastName = path.Split('/').Last();
            if (type == typeof(Sprite))
            {
                // Any path gives a new blank sprite here, while Unity's Resources.Load gives null
                // when no sprite is at the path.
                return new Sprite { name = lastName };
            }
            if (type != typeof(GameObject))
            {
                // Types other than Sprite and GameObject always give null here, while Unity loads
                // any asset type found under Resources.
                return null;
            }
            if (!prefabs.TryGetValue(path, out GameObject prefab))
            {
                string viewPath = Path.Combine(Application.dataPath, "Resources", path + ".json");
                Scene.buildingAsset = true;
                try
                {
                    prefab = File.Exists(viewPath) ? BuildNode(lastName, JObject.Parse(File.ReadAllText(viewPath))) : BuildFromType(lastName);
                    if (prefab != null)
                    {
                        Fill(prefab, new List<Type>());
                    }
                }
                finally
                {
                    Scene.buildingAsset = false;
                }
                prefabs[path] = prefab;
            }
            return prefab;
        }

        private static Type FindType(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies().SelectMany(assembly => assembly.GetTypes())
                .FirstOrDefault(type => type.Name == name && typeof(Component).IsAssignableFrom(type));
        }

        private static GameObject BuildFromType(string name)
        {
            Type type = FindType(name);
            if (type == null)
            {
                return null;
            }
            var go = new GameObject(name);
            go.AddComponent(type);
            return go;
        }

        private static GameObject BuildNode(string name, JObject node)
        {
            var go = new GameObject(name);
            foreach (var typeName in node["components"] ?? new JArray())
            {
                go.AddComponent(FindType((string)typeName));
            }
            foreach (var child in (node["children"] as JObject ?? new JObject()).Properties())
            {
                BuildNode(child.Name, (JObject)child.Value).transform.SetParentWithoutSync(go.transform, false);
            }
            foreach (var field in (node["fields"] as JObject ?? new JObject()).Properties())
            {
                SetMember(go, field.Name.Split('.'), field.Value);
            }
            go.SetActive(node["active"]?.Value<bool>() ?? true);
            return go;
        }

        /// <summary>
        /// Sets a field or property of the first component that has it; a string given to an object
        /// reference is the path of a child below go.
        /// </summary>
        private static void SetMember(GameObject go, string[] names, JToken value)
        {
            object target = go.components.First(c => Member(c.GetType(), names[0]) != null);
            for (int i = 0; ; i++)
            {
                MemberInfo member = Member(target.GetType(), names[i]);
                var field = member as FieldInfo;
                var property = member as PropertyInfo;
                Type type = field?.FieldType ?? property.PropertyType;
                if (i < names.Length - 1)
                {
                    target = field != null ? field.GetValue(target) : property.GetValue(target);
                    continue;
                }
                object result;
                if (typeof(Object).IsAssignableFrom(type))
                {
                    Transform found = FindChild(go, (string)value);
                    result = type == typeof(GameObject) ? (object)found.gameObject : found.GetComponent(type);
                }
                else
                {
                    result = value.ToObject(type);
                }
                if (field != null)
                {
                    field.SetValue(target, result);
                }
                else
                {
                    property.SetValue(target, result);
                }
                return;
            }
        }

        private static MemberInfo Member(Type type, string name)
        {
            return (MemberInfo)type.GetField(name) ?? type.GetProperty(name);
        }

        private static Transform FindChild(GameObject go, string path)
        {
            Transform node = go.transform;
            foreach (var childName in path.Split('/'))
            {
                node = node.Find(childName);
            }
            return node;
        }

        /// <summary>
        /// Fills each serialized reference field still null with the child named after it (searched
        /// breadth first), made from the field's type when there is none; an abstract type, or one
        /// already being built above, stays null.
        /// </summary>
        private static void Fill(GameObject go, List<Type> building)
        {
            var types = go.components.Skip(1).Select(c => c.GetType()).ToList();
            building.AddRange(types);
            foreach (var component in go.components.ToList())
            {
                foreach (FieldInfo field in Scene.SerializedFields(component.GetType()))
                {
                    Type type = field.FieldType;
                    bool isGameObject = type == typeof(GameObject);
                    if ((!isGameObject && !typeof(Component).IsAssignableFrom(type)) || field.GetValue(component) as Object != null)
                    {
                        continue;
                    }
                    Transform child = FindDescendant(go.transform, field.Name);
                    Component existing = isGameObject ? null : child?.GetComponent(type);
                    bool canMake = isGameObject || (!type.IsAbstract && !building.Any(type.IsAssignableFrom));
                    if (existing == null && !canMake)
                    {
                        continue;
                    }
                    if (child == null)
                    {
                        child = new GameObject(field.Name).transform;
                        child.SetParentWithoutSync(go.transform, false);
                    }
                    field.SetValue(component, isGameObject ? child.gameObject : child.GetComponent(type) ?? child.gameObject.AddComponent(type));
                }
            }
            foreach (Transform child in go.transform)
            {
                Fill(child.gameObject, building);
            }
            building.RemoveRange(building.Count - types.Count, types.Count);
        }

        private static Transform FindDescendant(Transform root, string name)
        {
            var queue = new Queue<Transform>(root.Cast<Transform>());
            while (queue.Count > 0)
            {
                Transform node = queue.Dequeue();
                if (node.name == name)
                {
                    return node;
                }
                foreach (Transform child in node)
                {
                    queue.Enqueue(child);
                }
            }
            return null;
        }
    }
}
