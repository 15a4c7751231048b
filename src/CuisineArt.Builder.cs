/*
 * Generates dish meshes in code. The dish methods place many small parts, and Builder sorts every
 * triangle into a bucket for its material key, where the vertex, UV, index and normal-override
 * lists grow in step. Box, Lathe, Ellipsoid and Rod all end in Quad and Tri, and some then write
 * smooth normals into slots that Tri filled with zero. Finish must come last: it turns each bucket
 * into one child mesh of the target.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace HearthTable;

internal static partial class CuisineArt
{
    private static readonly Dictionary<string, Material> Materials = new Dictionary<string, Material>();
    private static readonly Dictionary<string, Sprite> Icons = new Dictionary<string, Sprite>();
    internal static readonly Dictionary<string, GameObject> Visuals = new Dictionary<string, GameObject>();
    private static readonly Color[] TierColors =
    [
        C("735942"), C("45674D"), C("686044"), C("718494"), C("C29A52"), C("747CA1"), C("995242"), C("779CA5")
    ];
    private static readonly Dictionary<string, Dictionary<string, int>> ShapeAudit = new Dictionary<string, Dictionary<string, int>>();

    private static void MountainGrill(Builder b)
    {
        for (int plate = 0; plate < 3; plate++)
        {
            // Plates 0, 1 and 2 give steps of -1, 0 and +1, so they fan out at x = -.053, 0 and
            // .053 and rise from y .015 to .035. Their yaw, plate * 13 - 21, is -21, -8 and 5
            // degrees.
            Vector3 d = P((plate - 1) * .053f, .015f + plate * .010f, (plate - 1) * .040f);
            Cut(b, "roast", "roast", d, P(.181f, .024f, .097f), plate * 13 - 21, 3);
            for (int stroke = 0; stroke < 4; stroke++)
            {
                // The strokes reuse the cut's yaw so their offsets run along the rotated slab;
                // stroke - 1.5 spaces the four strokes at -.045, -.015, .015 and .045.
                Quaternion rot = Quaternion.Euler(0f, plate * 13 - 21, 0f);
                Vector3 offset = P((stroke - 1.5f) * .030f, .014f, 0f);
                Ribbon(b, "scorch", d + rot * offset, .055f, .002f, 67 + plate * 13, .002f, .001f);
            }

            Ribbon(b, "berryReduction134", d + P(-.028f, .015f, .008f), .041f, .004f, plate * 13 + 61, .008f, .002f);
        }

        for (int n = 0; n < 3; n++) Cut(b, "cream", "mushroomCut134", P(.061f + n * .027f, .014f, -.068f + n * .028f), P(.048f, .024f, .067f), n * 21 - 17, 2);
    }

    private static void FernSaute(Builder b)
    {
        for (int i = 0; i < 13; i++)
        {
            // Each item turns 2.399 radians from the last, and i % 3 cycles the radius through
            // .021, .042 and .063 and the height through three layers.
            float angle = i * 2.399f, radius = .021f + i % 3 * .021f;
            Fern(b, P(Mathf.Cos(angle) * radius, .018f + i % 3 * .010f, Mathf.Sin(angle) * radius + .029f), i * 51 - 63, .79f + i % 3 * .07f);
        }

        for (int i = 0; i < 7; i++)
        {
            float angle = i * 2.399f + .6f, radius = .032f + i % 3 * .019f;
            DetailedMushroom(b, P(Mathf.Cos(angle) * radius, .036f + i % 3 * .010f, Mathf.Sin(angle) * radius), Quaternion.Euler((i % 3 - 1) * 13, i * 61, (i % 2 - .5f) * 17), .65f + i % 3 * .10f, false);
        }
        WholeMushroom(b, P(-.061f, .037f, -.034f), .83f, "cap_saute", Quaternion.Euler(62, -17, 24));
        WholeMushroom(b, P(.051f, .040f, .038f), .72f, "cap_roast", Quaternion.Euler(48, 37, -21));
        // n % 3 - 1 picks the column (-1, 0, 1) and the integer n / 3 - 1 picks the row, so n =
        // 0..6 fills two rows of three and starts a third.
        for (int n = 0; n < 7; n++) Ribbon(b, "onionGlaze134", P((n % 3 - 1) * .041f, .057f + n % 2 * .012f, (n / 3 - 1) * .035f), .065f, .006f, n * 47, .020f, .007f);
        Fern(b, P(-.015f, .062f, .020f), -54, .80f); Fern(b, P(.038f, .061f, -.020f), 71, .72f);
    }

    internal sealed class Builder
    {
        private readonly GameObject root;
        private readonly string foodId;
        private readonly Dictionary<string, List<Vector3>> vertices = new Dictionary<string, List<Vector3>>();
        private readonly Dictionary<string, List<Vector2>> uvs = new Dictionary<string, List<Vector2>>();
        private readonly Dictionary<string, List<int>> indices = new Dictionary<string, List<int>>();
        private readonly Dictionary<string, List<Vector3>> organicNormals = new Dictionary<string, List<Vector3>>();
        private readonly Dictionary<string, Material> mats = new Dictionary<string, Material>();
        internal Builder(GameObject target, string id = null) { root = target; foodId = id; }
        /// <summary>
        /// The box (centre and size) of the food ingredient being built, on which HandCut lays its
        /// 4 x 4 lattice: X, Y and Z map lattice index 0..3 across the box, and Tx and Ty turn
        /// HandCut's half-step coordinate (-0.5 to 1) into its normalized u and v (-0.5 to 0.5).
        /// </summary>
        private Vector3 cutCenter, cutSize;
        internal float Tx(float t) => (t + .5f) / 1.5f - .5f;
        internal float Ty(float t) => (t + .5f) / 1.5f - .5f;
        internal float X(float i) => cutCenter.x + (i / 3f - .5f) * cutSize.x;
        internal float Y(int j) => cutCenter.y + (j / 3f - .5f) * cutSize.y;
        internal float Z(float j) => cutCenter.z + (j / 3f - .5f) * cutSize.z;
        internal bool IsFood => foodId != null;
        internal void Tri(string material, Vector3 a, Vector3 b, Vector3 c)
        {
            if (!vertices.ContainsKey(material))
            {
                vertices[material] = []; uvs[material] = []; indices[material] = []; organicNormals[material] = [];
            }

            // Triangles never share vertices: first is the count before appending, so the three
            // indices point at the vertices just added.
            int first = vertices[material].Count;
            vertices[material].AddRange(new[] { a, b, c });
            if (IsFood)
            {
                // Food UVs project onto the plane facing the normal's largest component, with ties
                // going to Y and then X. For a normal of (0, 2, 1) the UV is (x, z) * 3.6.
                Vector3 n = Vector3.Cross(b - a, c - a), abs = new Vector3(Mathf.Abs(n.x), Mathf.Abs(n.y), Mathf.Abs(n.z));
                Vector2 ProjectUv(Vector3 p) => abs.y >= abs.x && abs.y >= abs.z ? new Vector2(p.x, p.z) * 3.6f
                    : abs.x >= abs.z ? new Vector2(p.z, p.y) * 3.6f : new Vector2(p.x, p.y) * 3.6f;
                uvs[material].AddRange(new[] { ProjectUv(a), ProjectUv(b), ProjectUv(c) });
            }
            else uvs[material].AddRange(new[] { new Vector2(a.x + a.z, a.y + a.z), new Vector2(b.x + b.z, b.y + b.z), new Vector2(c.x + c.z, c.y + c.z) });
            indices[material].AddRange(new[] { first, first + 1, first + 2 });
            // Zero means no override: Finish keeps the recalculated normal for these slots unless
            // a caller writes a real one.
            organicNormals[material].AddRange(new[] { Vector3.zero, Vector3.zero, Vector3.zero });
        }
        internal void Quad(string m, Vector3 a, Vector3 b, Vector3 c, Vector3 d) { Tri(m, a, b, c); Tri(m, a, c, d); }
        internal void SurfaceQuad(string m, Vector3 a, Vector3 b, Vector3 c, Vector3 d, Vector3 na, Vector3 nb, Vector3 nc, Vector3 nd)
        {
            // Quad appended (a, b, c) and then (a, c, d), so the last six slots take the corner
            // normals in that same order.
            Quad(m, a, b, c, d); int first = organicNormals[m].Count - 6;
            Vector3[] n = { na, nb, nc, na, nc, nd };
            for (int i = 0; i < 6; i++) organicNormals[m][first + i] = n[i];
        }
        internal void Box(string m, Vector3 center, Vector3 size, float tilt = 0)
        {
            Vector3[] v = new Vector3[8]; Quaternion rot = Quaternion.Euler(0, 0, tilt);
            // Bits 0, 1 and 2 of p choose the sign on x, y and z. For example, p = 5 gives corner
            // (+, -, +) times half the size. Tilt then turns the box about Z.
            for (int p = 0; p < 8; p++) v[p] = center + rot * Vector3.Scale(size * .5f, new Vector3((p & 1) == 0 ? -1 : 1, (p & 2) == 0 ? -1 : 1, (p & 4) == 0 ? -1 : 1));
            int[,] q = { { 0, 4, 6, 2 }, { 1, 3, 7, 5 }, { 0, 1, 5, 4 }, { 2, 6, 7, 3 }, { 0, 2, 3, 1 }, { 4, 5, 7, 6 } };
            for (int f = 0; f < 6; f++) Quad(m, v[q[f, 0]], v[q[f, 1]], v[q[f, 2]], v[q[f, 3]]);
        }
        internal void Lathe(string m, Vector3 center, float[] radii, float[] heights, int segments = 16)
        {
            // The default of 16 is raised to 24, even when a caller passes 16 explicitly; any
            // other count is used as given.
            if (segments == 16) segments = 24;
            // radii and heights are matching profile points from the bottom ring to the top. Both
            // need at least two entries, and heights needs at least as many as radii.
            for (int h = 0; h < radii.Length - 1; h++) for (int i = 0; i < segments; i++)
            {
                float a = i * Mathf.PI * 2 / segments, q = (i + 1) * Mathf.PI * 2 / segments;
                Vector3 p0 = center + new Vector3(Mathf.Cos(a) * radii[h], heights[h], Mathf.Sin(a) * radii[h]), p1 = center + new Vector3(Mathf.Cos(q) * radii[h], heights[h], Mathf.Sin(q) * radii[h]);
                Vector3 p2 = center + new Vector3(Mathf.Cos(q) * radii[h + 1], heights[h + 1], Mathf.Sin(q) * radii[h + 1]), p3 = center + new Vector3(Mathf.Cos(a) * radii[h + 1], heights[h + 1], Mathf.Sin(a) * radii[h + 1]);
                Quad(m, p0, p3, p2, p1);
                // Smooth normals are written only with 20 or more segments, which includes the
                // default. With fewer, each vertex keeps the normal that Finish recalculates.
                if (segments >= 20) {
                    float dr = radii[h + 1] - radii[h], dy = heights[h + 1] - heights[h];
                    int first = vertices[m].Count - 6;
                    for (int j = 0; j < 6; j++) {
                        // Quad(p0, p3, p2, p1) stores p0, p3, p2, p0, p2, p1, so slots 0, 1 and 3
                        // lie at angle a and slots 2, 4 and 5 at angle q. The normal is
                        // perpendicular to the profile slope: a straight wall (dr = 0) points
                        // straight out, and a widening ring tilts it downward.
                        float ang = j switch { 0 or 1 or 3 => a, 2 or 4 or 5 => q, _ => 0 };
                        organicNormals[m][first + j] = new Vector3(Mathf.Cos(ang) * dy, -dr, Mathf.Sin(ang) * dy).normalized;
                    }
                }
            }
        }
        internal void Ellipsoid(string m, Vector3 center, Vector3 size, int segments = 10, int rings = 6)
        {
            // In food mode the box is stored first, so IngredientShape's calls to X, Y, Z, Tx and
            // Ty use it, and then the method returns at once.
            if (IsFood) { cutCenter = center; cutSize = size; IngredientShape(this, foodId, m, center, size); return; }
            // The counts are raised by 4 and 2, with floors of 12 and 7, so the defaults of 10 and
            // 6 become 14 segments and 8 rings.
            segments = Mathf.Max(12, segments + 4);
            rings = Mathf.Max(7, rings + 2);
            if (IsFood) { segments = Mathf.Min(segments, 18); rings = Mathf.Min(rings, 10); }
            if (IsFood && (Flesh(m) || Baked(m) || m.StartsWith("cap_") || m == "berry" || m == "blue"))
            {
                float surfaceWave = Mathf.Max(size.x, size.z) * .026f;
                center += new Vector3(Mathf.Sin(center.z * 93 + center.x * 17), Mathf.Sin(center.x * 87 + center.z * 53) * .7f, Mathf.Cos(center.x * 71 - center.z * 21)) * surfaceWave;
            }
            float[] r = new float[rings + 1], h = new float[rings + 1];
            // Latitude runs from -pi/2 to pi/2, so the end rings collapse to the poles. With 8
            // rings, ring 4 is the equator, where r = 1 and h = 0.
            for (int ring = 0; ring <= rings; ring++) { float x = -Mathf.PI / 2 + Mathf.PI * ring / rings; r[ring] = Mathf.Cos(x); h[ring] = Mathf.Sin(x); }
            Vector3 P(float v, int k) => center + Vector3.Scale(new Vector3(Mathf.Cos(v) * r[k], h[k], Mathf.Sin(v) * r[k]), size * .5f) * (IsFood ? 1f + OrganicRoughness(m) * (Mathf.PerlinNoise((Vector3.Scale(new Vector3(Mathf.Cos(v) * r[k], h[k], Mathf.Sin(v) * r[k]), size * .5f).x + center.x) * 36 + 7, (Vector3.Scale(new Vector3(Mathf.Cos(v) * r[k], h[k], Mathf.Sin(v) * r[k]), size * .5f).z + center.z + Vector3.Scale(new Vector3(Mathf.Cos(v) * r[k], h[k], Mathf.Sin(v) * r[k]), size * .5f).y) * 32 + 11) - .5f) * 2 : 1);
            for (int ring = 0; ring < rings; ring++) for (int i = 0; i < segments; i++)
            {
                float a = i * Mathf.PI * 2 / segments, q = (i + 1) * Mathf.PI * 2 / segments;
                Quad(m, P(a, ring), P(a, ring + 1), P(q, ring + 1), P(q, ring));
                int first = vertices[m].Count - 6;
                // Each normal is the offset divided by the size squared on each axis, which is the
                // gradient of the ellipsoid. A sphere gets radial normals, and a squashed
                // ellipsoid gets normals leaning toward its short axis.
                for (int p = first; p < first + 6; p++) { Vector3 off = vertices[m][p] - center; organicNormals[m][p] = new Vector3(off.x / (size.x * size.x), off.y / (size.y * size.y), off.z / (size.z * size.z)).normalized; }
            }
            if (IsFood) AddSurfaceMarks(this, m, center, size);
        }

        internal void Rod(string m, Vector3 a, Vector3 b, float radius, int sides = 8)
        {
            // ax is a perpendicular of length radius. It is built from right instead of up when
            // the axis is nearly vertical, so the cross product does not collapse. ay completes
            // the ring at the same length.
            Vector3 axis = (b - a).normalized, ax = Vector3.Cross(axis, Mathf.Abs(axis.y) > .95f ? Vector3.right : Vector3.up).normalized * radius, ay = Vector3.Cross(axis, ax);
            for (int s = 0; s < sides; s++)
            {
                float a0 = s * Mathf.PI * 2 / sides, a1 = (s + 1) * Mathf.PI * 2 / sides;
                Vector3 o0 = ax * Mathf.Cos(a0) + ay * Mathf.Sin(a0), o1 = ax * Mathf.Cos(a1) + ay * Mathf.Sin(a1);
                Quad(m, a + o0, b + o0, b + o1, a + o1); Tri(m, a, a + o0, a + o1); Tri(m, b, b + o1, b + o0);
            }
        }
        internal void Finish(Dictionary<string, Material> palette)
        {
            foreach (var pair in vertices) {
                var mesh = new Mesh { name = root.name + "_" + pair.Key };
                mesh.vertices = pair.Value.ToArray(); mesh.triangles = indices[pair.Key].ToArray(); mesh.uv = uvs[pair.Key].ToArray(); mesh.RecalculateNormals(); mesh.RecalculateBounds();
                var normals = mesh.normals; var extras = organicNormals[pair.Key];
                for (int i = 0; i < normals.Length; i++) if (extras[i] != Vector3.zero) normals[i] = extras[i];
                mesh.normals = normals;
                if (IsFood) {
                    float faceting = Faceting(pair.Key);
                    // For each triangle, overridden normals blend toward the flat face normal by
                    // Faceting's weight, where 0 keeps them smooth and 1 makes the triangle flat.
                    // Slots without an override keep their recalculated value.
                    for (int i = 0; i < normals.Length; i += 3) {
                        Vector3 face = Vector3.Cross(pair.Value[i + 1] - pair.Value[i], pair.Value[i + 2] - pair.Value[i]).normalized;
                        for (int j = 0; j < 3; j++) if (extras[i + j] != Vector3.zero) normals[i + j] = Vector3.Lerp(normals[i + j], face, faceting).normalized;
                    }
                    mesh.normals = normals;
                }
                var child = new GameObject(pair.Key) { layer = root.layer };
                child.transform.SetParent(root.transform, false);
                child.AddComponent<MeshFilter>().sharedMesh = mesh;
                child.AddComponent<MeshRenderer>().sharedMaterial = IsFood ? FoodSurface(pair.Key, palette) : palette[pair.Key];
            }
        }
    }

    private static readonly Dictionary<string, Material> FoodSurfaces = new Dictionary<string, Material>();
}
