// Stand-in of the Unity engine: UnityEngine.Object with Unity's identity rules (fake null after
// Destroy, instance ids, "name (Type)" text), Instantiate as a deep copy of a GameObject tree,
// Destroy at the end of the frame, DontDestroyOnLoad and the FindObject(s)OfType queries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId = 1;
        private readonly int instanceId = nextInstanceId++;
        [NonSerialized] private string objectName = "";
        [NonSerialized] internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return instanceId; }
        public override int GetHashCode() { return instanceId; }
        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            return other == null && destroyed;
        }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        /// <summary>Marks the object for removal at the end of the frame (after t seconds when given).</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            if (t > 0f) { EngineStandIn.After(t, () => Destroy(obj)); return; }
            EngineStandIn.pendingDestroy.Add(obj);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored in this stub, which destroys any object at once, unlike
        /// Unity, which refuses to destroy an asset unless the argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { DestroyNow(obj); }

        internal static void DestroyNow(Object obj)
        {
            if (IsNull(obj)) return;
            switch (obj)
            {
                case GameObject go: go.DestroyTree(); break;
                case Transform t: Debug.LogError("Destroying the transform component is not permitted."); break;
                case Component c: c.gameObject.RemoveComponent(c); break;
                case ScriptableObject so: EngineStandIn.SendMessage(so, "OnDisable"); EngineStandIn.SendMessage(so, "OnDestroy"); so.destroyed = true; break;
                default: obj.destroyed = true; break;
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            var root = go.transform.root.gameObject;
            root.MoveToScene(SceneManager.DontDestroyOnLoadScene);
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }
        public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, true, position, rotation); }

        private static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var copy = (Object)ObjectCopier.NewInstance(original.GetType());
                ObjectCopier.CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject) { EngineStandIn.SendMessage(copy, "Awake"); EngineStandIn.SendMessage(copy, "OnEnable"); }
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            var clone = ObjectCopier.CloneTree(sourceGo, map);
            clone.name = sourceGo.name + "(Clone)";
            var t = clone.transform;
            if (parent != null)
            {
                t.SetParent(parent, false);
            }
            if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            else if (worldStays && parent != null) { t.position = sourceGo.transform.position; t.rotation = sourceGo.transform.rotation; }
            foreach (var pair in map)
            {
                ObjectCopier.CopyFields(pair.Key, pair.Value, map, 0);
            }
            if (parent == null) clone.MoveToScene(SceneManager.CurrentTargetScene);
            clone.FinishConstruction();
            return original is GameObject ? clone : map[original];
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object { return (T)FindObjectOfType(typeof(T), includeInactive); }
        public static Object FindObjectOfType(Type type, bool includeInactive = false) { return FindObjectsOfType(type, includeInactive).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object { return FindObjectsOfType(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type, bool includeInactive = false)
        {
            var result = new List<Object>();
            foreach (var root in SceneManager.AllLoadedRoots())
            {
                foreach (var go in root.transform.SelfAndDescendants().Select(x => x.gameObject))
                {
                    if (!includeInactive && !go.activeInHierarchy) continue;
                    // As in Unity, objects flagged DontSave are not found.
                    if ((go.hideFlags & HideFlags.DontSave) == HideFlags.DontSave) continue;
                    if (type.IsInstanceOfType(go)) result.Add(go);
                    foreach (var c in go.ComponentList)
                    {
                        if (type.IsInstanceOfType(c)) result.Add(c);
                    }
                }
            }
            return result.ToArray();
        }
    }

    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    /// <summary>
    /// Copies objects the way Unity's serializer does: a clone is built with its constructor (so
    /// unserialized fields keep their initial values), then its serialized fields are copied, and
    /// references to objects inside the copied tree point at their copies.
    /// </summary>
    internal static class ObjectCopier
    {
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        public static object NewInstance(Type type)
        {
            try { return Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); }
        }

        public static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, true);
            if (source.transform is RectTransform) copy.AddComponent(typeof(RectTransform));
            copy.SetActiveSilently(source.activeSelf);
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source.ComponentList)
            {
                if (component is Transform) continue;
                map[component] = copy.AddComponentSilently(component.GetType());
            }
            foreach (Transform child in source.transform)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParentRaw(copy.transform);
            }
            return copy;
        }

        private static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                bool engineType = t.Assembly == EngineAssembly;
                if (engineType && (t == typeof(Component) || t == typeof(GameObject))) continue;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly && !engineType) continue;
                    if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!engineType && !IsSerializableType(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            fields = list.ToArray();
            fieldCache[type] = fields;
            return fields;
        }

        private static bool IsSerializableType(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsArray) return type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(type.GetGenericArguments()[0]);
            if (type.IsInterface || type.IsAbstract || typeof(Delegate).IsAssignableFrom(type)) return false;
            if (type.IsGenericType && !type.IsValueType) return false;
            return type.Assembly == EngineAssembly || type.IsSerializable;
        }

        /// <summary>Gives null serialized fields the empty values Unity's serializer gives a new object.</summary>
        public static void InitSerializedFields(object target, int depth = 0)
        {
            foreach (var field in Fields(target.GetType()))
            {
                var type = field.FieldType;
                bool collection = type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>));
                if (field.GetValue(target) != null || (type.Assembly == EngineAssembly && !collection) || depth > 7) continue;
                object value = null;
                if (type == typeof(string)) value = "";
                else if (type.IsArray) value = Array.CreateInstance(type.GetElementType(), 0);
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(type);
                else if (!type.IsValueType && !typeof(Object).IsAssignableFrom(type) && type != typeof(object))
                {
                    value = NewInstance(type);
                    InitSerializedFields(value, depth + 1);
                }
                if (value != null) field.SetValue(target, value);
            }
        }

        public static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (var field in Fields(source.GetType()))
            {
                field.SetValue(target, CopyValue(field.GetValue(source), map, depth));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null: return null;
                case string _: return value;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                    return newArray;
            }
            var type = value.GetType();
            if (type.IsValueType || depth > 10) return value;
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var newList = (IList)Activator.CreateInstance(type);
                foreach (var item in list) newList.Add(CopyValue(item, map, depth + 1));
                return newList;
            }
            if (value is Delegate || value is IDictionary) return value;
            if (!type.IsSerializable && type.Assembly != EngineAssembly) return value;
            var copy = NewInstance(type);
            CopyFields(value, copy, map, depth + 1);
            return copy;
        }
    }
}
