// Stand-in of the Unity engine's rendering: renderers, materials, shaders, meshes, cameras, lights,
// particles, quality settings and the screen. Nothing is drawn: the members keep the values set on
// them. Mesh combining and the camera's projection math are real, since callers read their results.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();

        public static int globalMaximumLOD { get; set; } = int.MaxValue;

        /// <summary>The same name always gives the same id, as in Unity.</summary>
        public static int PropertyToID(string name)
        {
            if (!propertyIds.TryGetValue(name, out var id))
            {
                id = propertyIds.Count + 1;
                propertyIds[name] = id;
            }
            return id;
        }
    }

    public class ShaderVariantCollection : Object
    {
        public bool isWarmedUp { get; private set; }
        /// <summary>
        /// Only sets the flag; unlike Unity's WarmUp, no shader variants are compiled.
        /// </summary>
        public void WarmUp() { isWarmedUp = true; }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }
        /// <summary>
        /// Copies only the shader, color, main texture and name, unlike Unity, which copies all of
        /// the source material's properties.
        /// </summary>
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; name = source.name; }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
    }

    /// <summary>Per-renderer shader values; kept by id.</summary>
    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();

        internal void CopyFrom(MaterialPropertyBlock other) { values.Clear(); foreach (var pair in other.values) values[pair.Key] = pair.Value; }

        public void SetColor(int nameID, Color value) { values[nameID] = value; }
        public void SetFloat(int nameID, float value) { values[nameID] = value; }
        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
    }

    public class Renderer : Component
    {
        [SerializeField] private Material[] m_Materials = new Material[0];
        [NonSerialized] private MaterialPropertyBlock propertyBlock;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length > 0) m_Materials[0] = value; else m_Materials = new[] { value }; }
        }

        public Material[] sharedMaterials { get { return m_Materials.ToArray(); } set { m_Materials = value?.ToArray() ?? new Material[0]; } }

        /// <summary>As in Unity, reading material gives this renderer its own copy of the shared material.</summary>
        public Material material { get { return materials.FirstOrDefault(); } set { sharedMaterial = value; } }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    var m = m_Materials[i];
                    // A material counts as already instanced by its " (Instance)" name alone, so a
                    // shared material that happens to carry that name is handed out uncopied;
                    // Unity tracks its instances itself.
                    if (m != null && !m.name.EndsWith(" (Instance)")) m_Materials[i] = new Material(m) { name = m.name + " (Instance)" };
                }
                return m_Materials.ToArray();
            }
            set { sharedMaterials = value; }
        }

        /// <summary>The world-space box of the mesh on this object (its MeshFilter's, or a skinned mesh), or of a sprite.</summary>
        public Bounds bounds
        {
            get
            {
                if (this is SpriteRenderer drawn && drawn.sprite != null) return Bounds.FromTransform(transform, drawn.sprite.bounds.center, drawn.sprite.bounds.size);
                // For a skinned mesh this uses the shared mesh's stored bounds, not the animated
                // pose that Unity measures.
                var mesh = this is SkinnedMeshRenderer skinned ? skinned.sharedMesh : GetComponent<MeshFilter>()?.sharedMesh;
                return mesh != null ? Bounds.FromTransform(transform, mesh.bounds.center, mesh.bounds.size) : new Bounds(transform.position, Vector3.zero);
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties) { if (propertyBlock != null) properties.CopyFrom(propertyBlock); }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (propertyBlock == null) propertyBlock = new MaterialPropertyBlock();
            propertyBlock.CopyFrom(properties);
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Returns the shared mesh itself, unlike Unity, where reading mesh gives this filter its
        /// own copy of the shared mesh.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    [Serializable]
    public struct BoneWeight
    {
        public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
        public float weight0, weight1, weight2, weight3;
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    /// <summary>Mesh data: vertices, triangles, skinning data and bounds.</summary>
    public sealed class Mesh : Object
    {
        [SerializeField] private Vector3[] m_Vertices = new Vector3[0];
        [SerializeField] private int[] m_Triangles = new int[0];

        public Vector3[] vertices { get { return m_Vertices.ToArray(); } set { m_Vertices = value.ToArray(); } }
        public int[] triangles { get { return m_Triangles.ToArray(); } set { m_Triangles = value.ToArray(); } }
        public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
        public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
        public int subMeshCount { get; set; } = 1;
        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>Appends each instance's vertices (moved by its matrix when useMatrices) and triangles.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            var vertices = new List<Vector3>();
            var triangles = new List<int>();
            foreach (var instance in combine)
            {
                if (instance.mesh == null) continue;
                int offset = vertices.Count;
                vertices.AddRange(instance.mesh.m_Vertices.Select(v => useMatrices ? instance.transform.MultiplyPoint3x4(v) : v));
                triangles.AddRange(instance.mesh.m_Triangles.Select(i => i + offset));
            }
            m_Vertices = vertices.ToArray();
            m_Triangles = triangles.ToArray();
            // When not merging, subMeshCount becomes the instance count but every triangle stays
            // in one list, unlike Unity, which keeps one submesh per instance.
            subMeshCount = mergeSubMeshes ? 1 : combine.Length;
            RecalculateBounds();
        }
    }

    public static class StaticBatchingUtility
    {
        /// <summary>Joins the meshes of the objects into one mesh, in the root's space, that every
        /// one of their MeshFilters then shares, as Unity's static batching does.</summary>
        public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
        {
            var filters = gos.Where(go => go != null).Select(go => go.GetComponent<MeshFilter>()).Where(f => f != null && f.sharedMesh != null).ToList();
            if (filters.Count == 0) return;
            var toRoot = staticBatchRoot != null ? staticBatchRoot.transform : null;
            var combined = new Mesh { name = "Combined Mesh (root: " + (staticBatchRoot != null ? staticBatchRoot.name : "scene") + ")" };
            combined.CombineMeshes(filters.Select(f => new CombineInstance
            {
                mesh = f.sharedMesh,
                transform = RelativeMatrix(f.transform, toRoot)
            }).ToArray());
            foreach (var filter in filters) filter.sharedMesh = combined;
        }

        private static Matrix4x4 RelativeMatrix(Transform t, Transform root)
        {
            if (root == null) return t.localToWorldMatrix;
            return Matrix4x4.TRS(root.InverseTransformPoint(t.position), Quaternion.Inverse(root.rotation) * t.rotation, t.lossyScale);
        }
    }

    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    /// <summary>A camera keeps its settings; its projection maps points with a plain perspective
    /// (or orthographic) projection from its transform, field of view and the screen size.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        /// <summary>
        /// Uses the screen size even when targetTexture is set; Unity uses the target texture's
        /// size then.
        /// </summary>
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        private Vector2 HalfSizeAt(float distance)
        {
            float halfHeight = orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(halfHeight * aspect, halfHeight);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var half = HalfSizeAt(local.z);
            return new Vector3(local.x / half.x * 0.5f + 0.5f, local.y / half.y * 0.5f + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var half = HalfSizeAt(position.z);
            var local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ViewportToScreenPoint(Vector3 position) { return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z); }
        public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z); }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

        public Ray ViewportPointToRay(Vector3 position)
        {
            var origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
    }

    public class Light : Behaviour { }

    /// <summary>Particles are not simulated; a system only keeps its module values.</summary>
    public class ParticleSystem : Component
    {
        [SerializeField] private float m_StartLifetime = 5f;
        [SerializeField] private float m_StartSpeed = 5f;
        [SerializeField] private float m_StartSize = 1f;
        [SerializeField] private float m_ShapeRadius = 1f;

        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);

        /// <summary>
        /// Play, Stop and Emit do nothing here; no particles are spawned as Unity would spawn them.
        /// </summary>
        public void Play() { }
        public void Stop() { }
        public void Emit(int count) { }

        /// <summary>Like Unity's, a view on its system: values set here are the system's.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float startLifetime { get { return system.m_StartLifetime; } set { system.m_StartLifetime = value; } }
            public float startSpeed { get { return system.m_StartSpeed; } set { system.m_StartSpeed = value; } }
            public float startSpeedMultiplier { get { return system.m_StartSpeed; } set { system.m_StartSpeed = value; } }
            public float startSize { get { return system.m_StartSize; } set { system.m_StartSize = value; } }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem system;
            internal ShapeModule(ParticleSystem system) { this.system = system; }
            public float radius { get { return system.m_ShapeRadius; } set { system.m_ShapeRadius = value; } }
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>A fixed 1920x1080 screen.</summary>
    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        /// <summary>
        /// Ignores its arguments, so width and height stay at their fixed values, unlike Unity,
        /// which changes the resolution.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { }
    }

    public static class QualitySettings
    {
        /// <summary>
        /// Ignores the index; unlike Unity, no quality level is switched.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { }
    }
}
