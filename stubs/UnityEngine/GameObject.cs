// Stand-in of the Unity engine: GameObject with its components, active state and Unity's
// activation messages (Awake/OnEnable on activation, OnDisable on deactivation, OnDestroy).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] private readonly List<Component> components = new List<Component>();
        [NonSerialized] private Transform ownTransform;
        [NonSerialized] private bool active = true;
        [NonSerialized] internal bool constructed;
        [NonSerialized] internal SceneData rootScene;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var type in components)
            {
                if (type == typeof(RectTransform)) ReplaceTransform(new RectTransform());
                else if (type != typeof(Transform)) AddComponentSilently(type);
            }
            MoveToScene(SceneManager.CurrentTargetScene);
            FinishConstruction();
        }

        /// <summary>Builds an object that gets no messages until FinishConstruction (clones, scene building).</summary>
        internal GameObject(string name, bool silent)
        {
            this.name = name;
            ownTransform = new Transform();
            ownTransform.Attach(this);
            components.Add(ownTransform);
        }

        internal IReadOnlyList<Component> ComponentList { get { return components; } }

        public Transform transform { get { return ownTransform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted here, while Unity throws a UnityException when the tag is not
        /// defined in the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public Scene scene { get { return new Scene(transform.root.gameObject.rootScene); } }

        public bool CompareTag(string tagName) { return tag == tagName; }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            EngineStandIn.HierarchyActivityChanged(this, was);
        }

        internal void SetActiveSilently(bool value) { active = value; }

        /// <summary>Sends the start messages once the object is complete; deferred while a scene is being built.</summary>
        internal void FinishConstruction()
        {
            if (EngineStandIn.SceneBuilding) return;
            foreach (var t in transform.SelfAndDescendants()) t.gameObject.constructed = true;
            if (activeInHierarchy) EngineStandIn.Activate(this);
        }

        internal void MoveToScene(SceneData target)
        {
            if (transform.parent != null) return;
            rootScene?.roots.Remove(this);
            rootScene = target;
            target?.roots.Add(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        /// <summary>
        /// This stub handles neither RequireComponent nor DisallowMultipleComponent, unlike Unity,
        /// which first adds the required components and refuses a second disallowed component.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
            {
                if (!(transform is RectTransform)) ReplaceTransform(new RectTransform());
                return transform;
            }
            var component = AddComponentSilently(componentType);
            if (constructed && activeInHierarchy) EngineStandIn.ActivateComponent(component);
            return component;
        }

        internal Component AddComponentSilently(Type componentType)
        {
            if (componentType == typeof(Transform)) return transform;
            var component = (Component)ObjectCopier.NewInstance(componentType);
            ObjectCopier.InitSerializedFields(component);
            component.Attach(this);
            components.Add(component);
            return component;
        }

        private void ReplaceTransform(RectTransform replacement)
        {
            var old = ownTransform;
            replacement.Attach(this);
            replacement.TakeOver(old);
            ownTransform = replacement;
            components[0] = replacement;
            old.destroyed = true;
        }

        internal void RemoveComponent(Component component)
        {
            if (!components.Contains(component)) return;
            EngineStandIn.DestroyComponent(component, activeInHierarchy && constructed);
            components.Remove(component);
        }

        internal void DestroyTree()
        {
            bool wasActive = activeInHierarchy && constructed;
            var all = transform.SelfAndDescendants().ToList();
            foreach (var t in all)
            {
                var go = t.gameObject;
                bool goActive = wasActive && go.activeInHierarchy;
                foreach (var c in go.components.ToList()) EngineStandIn.DestroyComponent(c, goActive);
            }
            if (transform.parent != null) transform.SetParentRaw(null);
            rootScene?.roots.Remove(this);
            rootScene = null;
            foreach (var t in all) t.gameObject.destroyed = true;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c)); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(components.OfType<T>()); }
        public Component[] GetComponents(Type type) { return components.Where(type.IsInstanceOfType).ToArray(); }

        private IEnumerable<Component> InChildren(Type type, bool includeInactive)
        {
            foreach (var t in transform.SelfAndDescendants(includeInactive ? null : (Func<Transform, bool>)(x => x.gameObject.activeInHierarchy)))
            {
                foreach (var c in t.gameObject.components)
                {
                    if (type.IsInstanceOfType(c)) yield return c;
                }
            }
        }

        private IEnumerable<Component> InParent(Type type, bool includeInactive)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                foreach (var c in t.gameObject.components)
                {
                    if (type.IsInstanceOfType(c)) yield return c;
                }
            }
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive = false) { return InChildren(type, includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return InChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return InChildren(type, includeInactive).ToArray(); }
        public T GetComponentInParent<T>(bool includeInactive = false) { return (T)(object)GetComponentInParent(typeof(T), includeInactive); }
        public Component GetComponentInParent(Type type, bool includeInactive = false) { return InParent(type, includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return InParent(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false) { return InParent(type, includeInactive).ToArray(); }

        /// <summary>
        /// The options argument is ignored in this stub, while in Unity RequireReceiver makes a
        /// message that no component receives an error.
        /// </summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var c in components.OfType<MonoBehaviour>().ToList()) EngineStandIn.SendMessage(c, methodName, value);
        }

        /// <summary>
        /// As with SendMessage, options is ignored here, unlike Unity.
        /// </summary>
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var c in InChildren(typeof(MonoBehaviour), false).ToList()) EngineStandIn.SendMessage(c, methodName, value);
        }

        /// <summary>
        /// Only each object's own name is matched here, while Unity also treats a name containing
        /// '/' as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var root in SceneManager.AllLoadedRoots())
            {
                foreach (var t in root.transform.SelfAndDescendants())
                {
                    if (t.gameObject.activeInHierarchy && t.name == name) return t.gameObject;
                }
            }
            return null;
        }

        /// <summary>
        /// An undefined tag just gives an empty array here, while Unity throws a UnityException for
        /// it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return SceneManager.AllLoadedRoots().SelectMany(r => r.transform.SelfAndDescendants())
                .Select(t => t.gameObject).Where(g => g.activeInHierarchy && g.CompareTag(tag)).ToArray();
        }

        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        /// <summary>An object named like the primitive, with a MeshFilter (a unit mesh of that kind),
        /// a MeshRenderer and the collider Unity gives the primitive.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            // Capsule and Cylinder get unit-sized bounds here, while Unity's built-in capsule and
            // cylinder meshes are two units tall.
            var size = type == PrimitiveType.Plane ? new Vector3(10f, 0f, 10f) : type == PrimitiveType.Quad ? new Vector3(1f, 1f, 0f) : Vector3.one;
            // This mesh gets only a name and bounds, not the vertices and triangles of Unity's
            // built-in primitive mesh.
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString(), bounds = new Bounds(Vector3.zero, size) };
            // Unity also gives the renderer its default material, and this stub assigns none.
            go.AddComponent<MeshRenderer>();
            switch (type)
            {
                case PrimitiveType.Cube: go.AddComponent<BoxCollider>(); break;
                case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
                case PrimitiveType.Capsule: case PrimitiveType.Cylinder: go.AddComponent<CapsuleCollider>(); break;
                default: go.AddComponent<MeshCollider>(); break;
            }
            return go;
        }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
