// Stand-in for the Unity engine (UnityEngine): a plain replacement with only the members the mod calls; not the real engine.
// Meshes, renderers, materials, shaders, colliders, LODGroup, Camera (Render only clears its target), Light, RenderSettings.
// Shaders are plain: `new Shader(name, ("_MainTex", ShaderPropertyType.Texture), ("_Color", ShaderPropertyType.Color), ...)`
// declares the properties that Material.HasProperty and Shader.GetProperty* answer from.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShaderPropertyType { Color, Vector, Float, Range, Texture, Int }
}

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0], norms = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        int[] tris = new int[0];
        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector3[] normals { get => (Vector3[])norms.Clone(); set => norms = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector2[] uv { get => (Vector2[])uvs.Clone(); set => uvs = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public int[] triangles { get => (int[])tris.Clone(); set { tris = (int[])(value ?? new int[0]).Clone(); RecalculateBounds(); } }
        /// <summary>
        /// Indices are stored unchecked here, even ones past the vertex count, and
        /// RecalculateNormals then throws on them; Unity rejects such an array with an error.
        /// </summary>
        public int vertexCount => verts.Length;
        public Bounds bounds { get; set; }
        /// <summary>
        /// Always true in this stub; in Unity it is false for a mesh imported without read/write
        /// access or released with UploadMeshData(true).
        /// </summary>
        public bool isReadable => true;

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = default; return; }
            Vector3 min = verts[0], max = verts[0];
            foreach (var v in verts) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            var b = new Bounds(); b.SetMinMax(min, max); bounds = b;
        }

        /// <summary>Flat normals: each vertex gets the normal of the (last) triangle using it.</summary>
        public void RecalculateNormals()
        {
            // Unity blends the normals of all triangles sharing a vertex into a smooth one, so
            // shared-vertex meshes shade differently here; a vertex in no triangle keeps (0, 0,
            // 0).
            var n = new Vector3[verts.Length];
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                int a = tris[i], b = tris[i + 1], c = tris[i + 2];
                var fn = Vector3.Cross(verts[b] - verts[a], verts[c] - verts[a]).normalized;
                n[a] = fn; n[b] = fn; n[c] = fn;
            }
            norms = n;
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        bool isEnabled = true;
        public bool enabled { get => isEnabled; set => isEnabled = value; }
        public Material sharedMaterial { get => mats.Length > 0 ? mats[0] : null; set => mats = new[] { value }; }
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set => mats = (Material[])(value ?? new Material[0]).Clone(); }

        /// <summary>World-space box around the mesh bounds (zero size at the position when there is no mesh).</summary>
        public Bounds bounds
        {
            get
            {
                var mesh = GetComponent<MeshFilter>()?.sharedMesh;
                if (!mesh) return new Bounds(transform.position, Vector3.zero);
                Bounds mb = mesh.bounds, wb = default;
                for (int i = 0; i < 8; i++)
                {
                    var c = mb.center + Vector3.Scale(mb.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    var p = transform.TransformPoint(c);
                    if (i == 0) wb = new Bounds(p, Vector3.zero); else wb.Encapsulate(p);
                }
                return wb;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Collider : Component
    {
        bool isEnabled = true;
        public bool enabled { get => isEnabled; set => isEnabled = value; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class LODGroup : Component { }

    public sealed class Shader : Object
    {
        readonly (string name, ShaderPropertyType type)[] props;
        /// <summary>Stand-in constructor: a shader with its name and declared properties.</summary>
        public Shader(string name, params (string name, ShaderPropertyType type)[] properties)
        {
            this.name = name;
            props = properties ?? new (string, ShaderPropertyType)[0];
        }
        public int GetPropertyCount() => props.Length;
        public string GetPropertyName(int propertyIndex) => props[propertyIndex].name;
        public ShaderPropertyType GetPropertyType(int propertyIndex) => props[propertyIndex].type;
        public int FindPropertyIndex(string propertyName) => Array.FindIndex(props, p => p.name == propertyName);
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>(), offsets = new Dictionary<string, Vector2>();
        readonly HashSet<string> keywords = new HashSet<string>();
        readonly Dictionary<string, string> tags = new Dictionary<string, string>();

        public Material(Shader shader) { this.shader = shader; }
        /// <summary>Deep copy: shader, every property value, keywords, override tags, render queue and name.</summary>
        public Material(Material source)
        {
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            floats = new Dictionary<string, float>(source.floats); colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
            scales = new Dictionary<string, Vector2>(source.scales); offsets = new Dictionary<string, Vector2>(source.offsets);
            keywords = new HashSet<string>(source.keywords); tags = new Dictionary<string, string>(source.tags);
        }

        public Shader shader { get; set; }
        /// <summary>
        /// Fixed at 2000 whatever the shader; Unity reports the shader's own queue until one is
        /// set.
        /// </summary>
        public int renderQueue { get; set; } = 2000;
        public bool HasProperty(string name) => shader != null && shader.FindPropertyIndex(name) >= 0;

        /// <summary>
        /// Values never set come back as fixed defaults (0, white, null, scale one, offset zero),
        /// whereas a Unity material starts from the defaults its shader declares.
        /// </summary>
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetInt(string name, int value) => floats[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var v) ? v : Color.white;
        public void SetColor(string name, Color value) => colors[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var v) ? v : null;
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Vector2 GetTextureScale(string name) => scales.TryGetValue(name, out var v) ? v : Vector2.one;
        public void SetTextureScale(string name, Vector2 value) => scales[name] = value;
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;

        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }

        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public void SetOverrideTag(string tag, string val) => tags[tag] = val;
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum LightType { Spot, Directional, Point }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Fixed at 1 until set; Unity derives it from the screen or target texture size.
        /// </summary>
        public float aspect { get; set; } = 1f;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }
        /// <summary>No rasteriser: fills the target texture with the background colour.</summary>
        public void Render() { if (targetTexture) targetTexture.Fill(backgroundColor); }
    }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public float intensity { get; set; } = 1f;
    }

    public sealed class RenderSettings : Object
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }
}
