// Stand-in of the engine's player: what a scene asset holds, built in code. The engine's loader
// fills a component's serialized fields from the asset; here Fill gives each field that is still
// null the object the asset would reference (a child carrying the UI component or helper the field
// names, a blank prefab for a "...Prefab" field, a blank sprite or clip), and Set writes a field
// by name. Buttons and Trigger join controls to their handlers, as the asset's persistent calls do.
using System;
using System.Collections.Generic;
using System.Reflection;
using Brarorix.Injectro.Core;
using Brarorix.Top.Global.Sound;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static class SceneParts
    {
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>A new object under parent (a root when parent is null) with the components, each filled.</summary>
        public static GameObject Object(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }

            foreach (var type in components)
            {
                Fill(go.AddComponent(type));
            }

            return go;
        }

        /// <summary>A component of type T on a new object, filled.</summary>
        public static T Add<T>(string name, Transform parent = null) where T : Component
        {
            return Object(name, parent, typeof(T)).GetComponent<T>();
        }

        /// <summary>An inactive tree taken out of the scenes, for a field or pool that holds a prefab.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            var go = Object(name, null, components);
            go.SetActive(false);
            return EngineStandIn.MakePrefab(go);
        }

        public static T Asset<T>(string name) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }

        /// <summary>Writes a serialized field by name, as the engine's loader does.</summary>
        public static T Set<T>(T target, string field, object value)
        {
            var info = FindField(target.GetType(), field) ?? throw new ArgumentException(target.GetType().Name + " has no field " + field);
            if (value is Array array && info.FieldType.IsArray && info.FieldType != value.GetType())
            {
                var typed = Array.CreateInstance(info.FieldType.GetElementType(), array.Length);
                Array.Copy(array, typed, array.Length);
                value = typed;
            }
            info.SetValue(target, value);
            return target;
        }

        public static object Get(object target, string field)
        {
            return FindField(target.GetType(), field).GetValue(target);
        }

        /// <summary>A blank asset (art is blank) with its name.</summary>
        public static T Blank<T>(string name) where T : UnityEngine.Object
        {
            return (T)Blank(typeof(T), name);
        }

        private static UnityEngine.Object Blank(Type type, string name)
        {
            var blank = (UnityEngine.Object)Activator.CreateInstance(type, true);
            blank.name = name;
            return blank;
        }

        private static readonly Dictionary<string, object> built = new Dictionary<string, object>();

        /// <summary>An asset that several scenes share, built once by key (again once destroyed).</summary>
        public static T Once<T>(string key, Func<T> build)
        {
            if (!built.TryGetValue(key, out var value) || (value is UnityEngine.Object asset && asset == null))
            {
                value = build();
                built[key] = value;
            }
            return (T)value;
        }

        /// <summary>A nested type of owner, public or not.</summary>
        public static Type NestedType(Type owner, string name)
        {
            return owner.GetNestedType(name, BindingFlags.Public | BindingFlags.NonPublic);
        }

        /// <summary>An entry of a serialized struct or class, its fields set by name.</summary>
        public static object Entry(Type type, params (string Field, object Value)[] fields)
        {
            object entry = Activator.CreateInstance(type, true);
            foreach (var (field, value) in fields)
            {
                entry = Set(entry, field, value);
            }
            return entry;
        }

        public static T Entry<T>(params (string Field, object Value)[] fields)
        {
            return (T)Entry(typeof(T), fields);
        }

        /// <summary>An entry of a type nested in owner.</summary>
        public static object Nested(Type owner, string nested, params (string Field, object Value)[] fields)
        {
            return Entry(NestedType(owner, nested), fields);
        }

        public static object Nested<TOwner>(string nested, params (string Field, object Value)[] fields)
        {
            return Nested(typeof(TOwner), nested, fields);
        }

        /// <summary>A list of the element type, as a List field of a scene asset holds it.</summary>
        public static System.Collections.IList TypedList(Type element, IEnumerable<object> items)
        {
            var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
            foreach (var item in items)
            {
                list.Add(item);
            }
            return list;
        }

        /// <summary>A button under the parent, sounding a click.</summary>
        public static Button Button(string name, Transform parent)
        {
            return Button(Object(name, parent));
        }

        /// <summary>The object a view holds made a button (its image, the button, a click sound).</summary>
        public static Button Button(GameObject target)
        {
            foreach (var type in new[] { typeof(Image), typeof(Button), typeof(ButtonClickSound) })
            {
                if (target.GetComponent(type) == null)
                {
                    Fill(target.AddComponent(type));
                }
            }
            Set(target.GetComponent<ButtonClickSound>(), "sound", SoundType.ButtonClick);
            return target.GetComponent<Button>();
        }

        /// <summary>A button under the view for each handler it names, calling it.</summary>
        public static void Buttons(Component view, params string[] handlers)
        {
            foreach (var handler in handlers)
            {
                UnityEventTools.AddVoidPersistentListener(Button(handler, view.transform).onClick, (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), view, handler));
            }
        }

        /// <summary>An EventTrigger on the object, an entry for each pointer event with its handler.</summary>
        public static void Trigger(GameObject target, params (EventTriggerType Id, UnityAction<BaseEventData> Handler)[] entries)
        {
            var trigger = target.AddComponent<EventTrigger>();
            foreach (var (id, handler) in entries)
            {
                var entry = new EventTrigger.Entry { eventID = id };
                UnityEventTools.AddPersistentListener(entry.callback, handler);
                trigger.triggers.Add(entry);
            }
        }

        /// <summary>Gives every null object field the object the scene asset would reference.</summary>
        public static void Fill(Component component)
        {
            if (depth > 4)
            {
                return;
            }

            depth++;
            try
            {
                FillFields(component, component.transform);
            }
            finally
            {
                depth--;
            }
        }

        private static int depth;

        private static void FillFields(object target, Transform owner)
        {
            foreach (var field in SerializedFields(target.GetType()))
            {
                var current = field.GetValue(target);
                if (!typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType))
                {
                    // A plain serialized class holds its references in the same asset.
                    if (current != null && field.FieldType.IsClass && field.FieldType.IsSerializable && !(current is System.Collections.IEnumerable))
                    {
                        FillFields(current, owner);
                    }
                    continue;
                }

                if (current is UnityEngine.Object existing && existing != null)
                {
                    continue;
                }

                var value = Referenced(field.FieldType, field.Name, owner);
                if (value != null)
                {
                    field.SetValue(target, value);
                }
            }
        }

        private static object Referenced(Type type, string name, Transform owner)
        {
            bool prefab = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            if (type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(Texture2D) || type == typeof(Material) || type == typeof(Font))
            {
                return Blank(type, name);
            }

            if (type == typeof(GameObject))
            {
                return prefab ? Prefab(name) : Object(name, owner);
            }

            if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                var go = prefab ? Prefab(name) : Object(name, owner);
                return type == typeof(RectTransform) ? go.AddComponent<RectTransform>() : go.transform;
            }

            bool ui = type.Namespace == "UnityEngine.UI";
            bool helper = typeof(MonoBehaviour).IsAssignableFrom(type) && type.Assembly != typeof(MonoBehaviour).Assembly
                && !typeof(IBean).IsAssignableFrom(type) && !type.IsAbstract;
            if ((ui && !type.IsAbstract) || helper || type == typeof(Animator) || type == typeof(Camera))
            {
                // A control is drawn by the Image on its own object.
                var types = typeof(Selectable).IsAssignableFrom(type) ? new[] { typeof(Image), type } : new[] { type };
                var go = prefab ? Prefab(name, types) : Object(name, owner, types);
                return go.GetComponent(type);
            }

            return null;
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(InstanceFields))
                {
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsDefined(typeof(NonSerializedAttribute))
                        && !field.IsDefined(typeof(InjectAttribute)) && !field.IsInitOnly)
                    {
                        yield return field;
                    }
                }
            }
        }

        private static FieldInfo FindField(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var field = t.GetField(name, InstanceFields);
                if (field != null)
                {
                    return field;
                }
            }

            return null;
        }
    }
}
