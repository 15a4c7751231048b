/*
 * Builds procedural food meshes and the noise-painted materials they use. PhotoSurface and
 * RawSurface each create a material for a string key by cloning the "crepe141" surface from
 * FoodSurface and painting a 128x128 Perlin-noise albedo. Both store their results in the shared
 * FoodSurfaces cache, so a key is built once and later calls with that key return the cached
 * material, whichever method built it. Round, SoftCrepe and the lathe-style ring loops emit
 * geometry through Builder. Gratin, BerryCrepe, SeekerBalls, Souffle, RawPlate, RawSwirl and
 * RawCracker then place those pieces by material key and position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Object = UnityEngine.Object;

namespace HearthTable;

internal static partial class CuisineArt
{
    /// <summary>
    /// A cached key returns at once; otherwise the texture is painted and the material cached
    /// before returning. Keys missing from the colour chain, such as "crepe195", fall through to
    /// the last base colour.
    /// </summary>
    private static Material PhotoSurface(string key, Dictionary<string, Material> palette)
    {
        if (FoodSurfaces.TryGetValue(key, out Material cached)) return cached;
        Material m = new Material(FoodSurface("crepe141", palette)) { name = "HT_" + key };
        Color baseColor =
            key == "ceramic195" ? C("EEE5D2") :
            key == "bake195" ? C("EBDAA1") : key == "cream195" ? C("E7DCC4") :
            key == "berry195" ? C("A02F2A") : key == "ball195" ? C("925021") :
            key == "souffle195" ? C("B47A3F") : key == "souffleTop195" ? C("C39960") : C("E4C58A");
        Texture2D t = new Texture2D(128, 128, TextureFormat.RGBA32, false) { name = m.name + "_Albedo" };
        Color[] pixels = new Color[128 * 128];
        for (int y = 0; y < 128; y++) for (int x = 0; x < 128; x++)
        {
            // Three noise fields sample at different frequencies: fine (about 0.048 per pixel)
            // gives broad shading, crumb gives mid-size patches, and speck (about 0.45) varies
            // almost per pixel. The offsets keep the fields from lining up.
            float fine = Mathf.PerlinNoise(x * 0.048f + 17f, y * 0.047f + 9f);
            float speck = Mathf.PerlinNoise(x * 0.44f + 4f, y * 0.47f + 21f);
            float crumb = Mathf.PerlinNoise(x * 0.16f + 39f, y * 0.15f + 7f);
            // PerlinNoise here stays mostly within 0..1, so the base colour is scaled by roughly
            // 0.91 to 1.07; for example, fine = 0.5 gives 0.99.
            Color c = baseColor * (0.91f + fine * 0.16f);
            if (key == "bake195" || key == "crepe195")
            {
                // Scorch is 0 at the threshold and reaches 1 about 0.24 above it. For bake195 with
                // crumb = 0.7, (0.7 - 0.57) * 4.2 = 0.546, which is blended in at 0.546 * 0.68,
                // about 0.37.
                float scorch = Mathf.Clamp01((crumb - (key == "crepe195" ? 0.60f : 0.57f)) * 4.2f);
                c = Color.Lerp(c, C("905322"), scorch * (key == "crepe195" ? 0.58f : 0.68f));
                if (speck > 0.68f) c = Color.Lerp(c, C("F4E2AF"), 0.35f);
            }
            if (key == "ball195")
            {
                c = Color.Lerp(c, C("432313"), Mathf.Clamp01((fine - 0.51f) * 4.0f) * 0.65f);
                if (speck > 0.67f) c = Color.Lerp(c, C("D29A59"), 0.65f);
                if (speck < 0.28f) c *= 0.70f;
            }
            if (key == "souffle195")
            {
                c = baseColor * (0.78f + fine * 0.36f);
                if (speck < 0.36f) c = Color.Lerp(c, C("68401F"), 0.62f);
                if (speck > 0.65f) c = Color.Lerp(c, C("E0B978"), 0.40f);
            }
            if (key == "souffleTop195")
            {
                c = baseColor * (0.91f + fine * 0.17f);
                if (speck < 0.31f) c *= 0.72f;
                if (speck > 0.68f) c = Color.Lerp(c, C("E5C898"), 0.30f);
            }
            // The highlight weight is 0 for speck up to 0.55 and rises linearly; at speck = 1 it
            // is (1 - 0.55) * 2 = 0.9.
            if (key == "berry195") c = Color.Lerp(c, C("C05D49"), Mathf.Clamp01((speck - 0.55f) * 2f));
            pixels[y * 128 + x] = c;
        }
        // Apply is needed for the SetPixels data to reach the GPU texture that the material
        // samples.
        t.SetPixels(pixels);
        t.Apply();
        t.filterMode = FilterMode.Point;
        t.wrapMode = TextureWrapMode.Repeat;
        m.mainTexture = t;
        m.SetFloat("_Glossiness", key == "ball195" ? 0.43f : key == "ceramic195" ? 0.15f : 0.06f);
        FoodSurfaces[key] = m; return m;
    }

    /// <summary>
    /// Tessellates an ellipsoid with semi-axes radius around center. Detail grows with the largest
    /// radius: below 0.006 it uses 8x4 quads, and a 0.014 berry uses 14x8. Normals are unit-sphere
    /// directions taken before scaling and bulge.
    /// </summary>
    private static void Round(Builder b, string mat, Vector3 center, Vector3 radius, float seed)
    {
        float max = Mathf.Max(radius.x, radius.y, radius.z);
        int segments = max < 0.006f ? 8 : max < 0.022f ? 14 : max < 0.034f ? 20 : 28;
        int rings = max < 0.006f ? 4 : max < 0.022f ? 8 : max < 0.034f ? 10 : 14;
        Func<int, int, Vector3> normal = (i, j) =>
        {
            float th = i * Mathf.PI * 2f / segments;
            // ph runs from -π/2 at j = 0 to +π/2 at j = rings, pole to pole. i = segments gives th
            // = 2π, which closes the seam with i = 0.
            float ph = -Mathf.PI * 0.5f + j * Mathf.PI / rings;
            return P(Mathf.Cos(th) * Mathf.Cos(ph), Mathf.Sin(ph), Mathf.Sin(th) * Mathf.Cos(ph));
        };
        Func<int, int, Vector3> point = (i, j) =>
        {
            Vector3 u = normal(i, j);
            // The bulge changes the radius by at most ±3.5%, and seed shifts the lumps, so balls
            // of equal size look different.
            float bulge = 1f + 0.035f * Mathf.Sin(u.x * 11f + seed) * Mathf.Sin(u.z * 9f + u.y * 7f + seed);
            return center + Vector3.Scale(u, radius) * bulge;
        };
        for (int j = 0; j < rings; j++) for (int i = 0; i < segments; i++)
            b.SurfaceQuad(mat, point(i, j), point(i, j + 1), point(i + 1, j + 1), point(i + 1, j),
                normal(i, j), normal(i, j + 1), normal(i + 1, j + 1), normal(i + 1, j));
    }

    /// <summary>
    /// Revolves an oval dish profile: rr scales the 0.17 x 0.115 half-axes and yy gives height,
    /// over 48 segments. The rr values of 0 at both ends close the outer bottom and the inner floor
    /// at y 0.026. Handles, cream fill, the baked top, crumbs and scorch marks are layered on
    /// afterwards.
    /// </summary>
    private static void Gratin(Builder b)
    {
        float[] rr = { 0f, 0.72f, 0.88f, 1f, 1.025f, 1f, 0.93f, 0.86f, 0f };
        float[] yy = { 0.002f, 0.002f, 0.015f, 0.060f, 0.065f, 0.072f, 0.068f, 0.029f, 0.026f };
        Func<float, int, Vector3> ring = (a, k) => P(Mathf.Cos(a) * 0.17f * rr[k], yy[k], Mathf.Sin(a) * 0.115f * rr[k]);
        for (int k = 0; k < rr.Length - 1; k++) for (int i = 0; i < 48; i++)
        {
            float a = i * Mathf.PI * 2f / 48f, c = (i + 1) * Mathf.PI * 2f / 48f;
            b.Quad("ceramic195", ring(a, k), ring(a, k + 1), ring(c, k + 1), ring(c, k));
        }
        for (int side = -1; side <= 1; side += 2) CookedSheet(b, "ceramic195", P(side * 0.167f, 0.047f, 0f), 0.049f, 0.040f, 0.012f, 1f);
        CookedSheet(b, "cream195", P(0f, 0.027f, 0f), 0.153f, 0.098f, 0.028f, 0.8f);
        CookedSheet(b, "bake195", P(0f, 0.055f, 0f), 0.156f, 0.101f, 0.007f, 1.7f);
        // A golden-angle step of 2.399 rad spreads the crumbs without clustering. i % 7 cycles the
        // radius factor from 0.25 to 0.9, and every fourth crumb uses tartToast151.
        for (int i = 0; i < 23; i++)
        {
            float th = i * 2.399f, r = 0.25f + 0.65f * ((i % 7) / 6f);
            Vector3 c = P(Mathf.Cos(th) * 0.148f * r, 0.061f, Mathf.Sin(th) * 0.092f * r);
            CookedSheet(b, i % 4 == 0 ? "tartToast151" : "bake195", c, 0.010f + (i % 3) * 0.003f,
                0.007f + (i % 4) * 0.002f, 0.0025f, i * 0.9f);
        }
        for (int i = 0; i < 29; i++)
        {
            float th = i * 2.399f, r = 0.12f + 0.70f * ((i % 9) / 8f);
            Vector3 c = P(Mathf.Cos(th) * 0.140f * r, 0.066f, Mathf.Sin(th) * 0.090f * r);
            // Places 29 scorch marks on a golden-angle spiral at y 0.066, just above the crumbs at
            // 0.061.
            Cut(b, "scorch", "scorch", c, P(0.003f, 0.001f, 0.006f), i * 47, 3);
        }
    }

    /// <summary>
    /// Builds one crêpe disc, parameterised by a normalised radius r in 0..1 and an angle a. at
    /// gives the position, and n estimates the normal by central differences of at.
    /// </summary>
    private static void SoftCrepe(Builder b, Vector3 origin, int layer)
    {
        float seed = layer * 1.91f;
        Func<float, float, Vector3> at = (r, a) =>
        {
            // edge stays 0 inside r = 0.65 and eases to 1 at the rim, drooping the rim by 5 to 8
            // mm. The r*r factor keeps the wavy ripple near zero at the centre.
            float edge = Mathf.SmoothStep(0f, 1f, Mathf.Clamp01((r - 0.65f) / 0.35f));
            float d = 0.0036f * Mathf.Sin(a * 3f + seed) + 0.0025f * Mathf.Sin(a * 5f - seed);
            float y = r * r * d - edge * (0.005f + 0.003f * Mathf.Sin(a * 4f + seed));
            float bulge = 1f + 0.028f * Mathf.Sin(a * 3f + seed) + 0.018f * Mathf.Sin(a * 7f - seed);
            return origin + P(Mathf.Cos(a) * 0.124f * r * bulge, y, Mathf.Sin(a) * 0.112f * r * bulge);
        };
        Func<float, float, Vector3> n = (r, a) =>
        {
            Vector3 du = at(r + 0.001f, a) - at(r - 0.001f, a);
            // At r = 0 every angle maps to origin, so dv would be zero and the normal undefined;
            // clamping r to 0.001 keeps the angular tangent non-zero.
            Vector3 dv = at(Mathf.Max(0.001f, r), a + 0.001f) - at(Mathf.Max(0.001f, r), a - 0.001f);
            return Vector3.Cross(dv, du).normalized;
        };
        const int radial = 56, ring = 9;
        for (int ir = 0; ir < radial; ir++)
        {
            float a = ir * Mathf.PI * 2f / radial, an = (ir + 1) * Mathf.PI * 2f / radial;
            for (int rr = 0; rr < ring; rr++)
            {
                float r = rr / (float)ring, rn = (rr + 1) / (float)ring;
                b.SurfaceQuad("crepe195", at(r, a), at(r, an), at(rn, an), at(rn, a),
                    n(r, a), n(r, an), n(rn, an), n(rn, a));
                b.SurfaceQuad("crepe195", at(r, a) - P(0f, 0.0024f, 0f), at(rn, a) - P(0f, 0.0024f, 0f),
                    at(rn, an) - P(0f, 0.0024f, 0f), at(r, an) - P(0f, 0.0024f, 0f),
                    -n(r, a), -n(rn, a), -n(rn, an), -n(r, an));
            }
            b.Rod("crepe195", at(1f, a) - P(0f, 0.0012f, 0f), at(1f, an) - P(0f, 0.0012f, 0f), 0.0012f, 6);
        }
    }

    /// <summary>
    /// Stacks five crêpes 40 mm apart, each shifted by up to 5 mm so the stack looks uneven. Layers
    /// 0 to 3 each get a cream sheet, a ring of 12 berries and 8 cream dollops; the top layer gets
    /// only the garnish that follows the loop.
    /// </summary>
    private static void BerryCrepe(Builder b)
    {
        for (int layer = 0; layer < 5; layer++)
        {
            float y = 0.012f + layer * 0.040f;
            Vector3 center = P(Mathf.Sin(layer * 2.2f) * 0.005f, y, Mathf.Cos(layer * 1.8f) * 0.005f);
            SoftCrepe(b, center, layer);
            if (layer != 4)
            {
                CookedSheet(b, "cream195", center + P(0f, 0.005f, 0f), 0.104f, 0.095f, 0.021f, layer + 0.7f);
                for (int i = 0; i < 12; i++)
                {
                    float a = i * Mathf.PI / 6f + layer * 0.33f;
                    Round(b, "berry195", center + P(Mathf.Cos(a) * 0.098f, 0.016f, Mathf.Sin(a) * 0.089f),
                        P(0.013f, 0.010f, 0.014f), i + layer * 5);
                }
                for (int i = 0; i < 8; i++)
                {
                    float a = i * Mathf.PI / 4f + 0.18f;
                    Round(b, "cream195", center + P(Mathf.Cos(a) * 0.096f, 0.018f, Mathf.Sin(a) * 0.083f),
                        P(0.028f, 0.009f, 0.020f), i + layer);
                }
            }
        }
        Round(b, "cream195", P(-0.021f, 0.184f, -0.006f), P(0.031f, 0.015f, 0.025f), 2f);
        // (i % 2, i / 2) puts the four berries in a 2x2 grid, and i / 3 lifts only i = 3 by 15 mm.
        for (int i = 0; i < 4; i++) Round(b, "berry195",
            P(-0.029f + (i % 2) * 0.019f, 0.198f + (i / 3) * 0.015f, -0.014f + (i / 2) * 0.019f),
            P(0.013f, 0.013f, 0.013f), i);
    }

    /// <summary>
    /// Six balls sit at y ≈ 0.044 and a seventh is stacked at 0.113. Radii cycle 0.041, 0.043,
    /// 0.045 with y squashed to 94%. Each ball gets seven specks on its upper part (ph from 0.16 to
    /// 1.08 rad) at 99% of its radius, and i = 0 and 4 use mushroomCut134.
    /// </summary>
    private static void SeekerBalls(Builder b)
    {
        Vector3[] positions =
        {
            P(-0.082f, 0.044f, -0.055f), P(0.003f, 0.045f, -0.069f), P(0.083f, 0.043f, -0.030f),
            P(-0.086f, 0.043f, 0.036f), P(-0.004f, 0.045f, 0.025f), P(0.066f, 0.043f, 0.064f),
            P(-0.013f, 0.113f, -0.027f),
        };
        for (int ball = 0; ball < positions.Length; ball++)
        {
            Vector3 center = positions[ball];
            float r = 0.041f + ball % 3 * 0.002f;
            Round(b, "ball195", center, P(r, r * 0.94f, r), ball * 2.4f);
            for (int i = 0; i < 7; i++)
            {
                float th = i * 2.399f + ball, ph = 0.16f + (i % 5) * 0.23f;
                Vector3 u = P(Mathf.Cos(th) * Mathf.Cos(ph), Mathf.Sin(ph), Mathf.Sin(th) * Mathf.Cos(ph));
                Vector3 pos = center + Vector3.Scale(u, P(r, r * 0.94f, r)) * 0.99f;
                Round(b, i % 4 == 0 ? "mushroomCut134" : "ball195", pos, P(0.0025f, 0.0015f, 0.0035f), i);
            }
        }
    }

    private static void Souffle(Builder b)
    {
        float[] radii = { 0.077f, 0.080f, 0.094f, 0.100f };
        float[] heights = { 0.003f, 0.011f, 0.092f, 0.105f };
        Func<float, int, Vector3> wall = (a, k) =>
        {
            // Adds a 24-lobe fluting of ±1.8 mm to every ring except the bottom one (k = 0), so
            // the base stays round. The loop runs k from 0 to 2 because each quad also reads k +
            // 1, up to 3.
            float r = 0.0018f * Mathf.Cos(a * 24f) * (k == 0 ? 0 : 1);
            return P(Mathf.Cos(a) * (radii[k] + r), heights[k], Mathf.Sin(a) * (radii[k] + r));
        };
        for (int k = 0; k < 3; k++) for (int i = 0; i < 64; i++)
        {
            float a = i * Mathf.PI * 2f / 64f, c = (i + 1) * Mathf.PI * 2f / 64f;
            b.Quad("ceramic195", wall(a, k), wall(a, k + 1), wall(c, k + 1), wall(c, k));
        }
        // Two Lathe calls from paired profile arrays add the ramekin rim and the risen soufflé
        // body above the fluted wall.
        b.Lathe("ceramic195", Vector3.zero, new[] { 0.098f, 0.105f, 0.106f, 0.103f, 0.098f },
            new[] { 0.096f, 0.100f, 0.112f, 0.119f, 0.115f }, 48);
        b.Lathe("souffle195", Vector3.zero, new[] { 0f, 0.093f, 0.104f, 0.111f, 0.110f, 0.100f, 0.076f, 0f },
            new[] { 0.101f, 0.101f, 0.120f, 0.159f, 0.180f, 0.187f, 0.187f, 0.187f }, 40);
        CookedSheet(b, "souffleTop195", P(0f, 0.188f, 0f), 0.105f, 0.102f, 0.006f, 2.7f);
        // Draws four streaks, each a chain of five rods stepping 16 mm outward with a small sine
        // wobble. prev carries the end of one rod to the start of the next.
        for (int i = 0; i < 4; i++)
        {
            float th = i * 1.51f + 0.3f;
            Vector3 prev = P(0.006f, 0.1955f, -0.010f);
            for (int j = 1; j <= 5; j++)
            {
                float r = j * 0.016f;
                Vector3 c = P(Mathf.Cos(th) * r + Mathf.Sin(j * 2.5f + i) * 0.005f, 0.1955f, Mathf.Sin(th) * r);
                b.Rod("scorch", prev, c, 0.0015f, 5);
                prev = c;
            }
        }
    }

    /// <summary>
    /// Shares the FoodSurfaces cache with PhotoSurface, so a key already built by either method is
    /// returned as is. Keys outside the colour chain, such as rawDough198, use the last base
    /// colour.
    /// </summary>
    private static Material RawSurface(string key, Dictionary<string, Material> palette)
    {
        if (FoodSurfaces.TryGetValue(key, out Material cached)) return cached;
        Material m = new Material(FoodSurface("crepe141", palette)) { name = "HT_" + key };
        Color baseColor =
            key == "rawFlour198" ? C("EAE1C8") : key == "rawOat198" ? C("C6AB7D") :
            key == "rawPore198" ? C("AE9975") : key == "rawMeat198" ? C("AD736D") :
            key == "rawBatter198" ? C("D8BD96") : key == "rawSlice198" ? C("C77B75") : C("DACCAF");
        Texture2D t = new Texture2D(128, 128, TextureFormat.RGBA32, false) { name = m.name + "_Albedo" };
        Color[] pixels = new Color[128 * 128];
        for (int y = 0; y < 128; y++) for (int x = 0; x < 128; x++)
        {
            float cloud = Mathf.PerlinNoise(x * 0.6f + 5f, y * 0.6f + 9f);
            float grain = Mathf.PerlinNoise(x * 0.12f, y * 0.14f);
            // Scales the base colour by about 0.84 to 1.14.
            Color c = baseColor * (0.84f + grain * 0.20f + cloud * 0.10f);
            if (key == "rawDough198" || key == "rawOat198")
            {
                float bran = Mathf.PerlinNoise(x * 0.9f + 27f, y * 0.75f + 19f);
                if (bran < 0.28f) c = Color.Lerp(c, C("A59170"), 0.38f);
                if (bran > 0.70f) c = Color.Lerp(c, C("F5ECD8"), 0.65f);
            }
            if (key == "rawMeat198")
                c = Color.Lerp(c, C("E5C5AD"), Mathf.Pow(Mathf.Abs(Mathf.Sin(x * 0.19f + Mathf.Sin(y * 0.13f) * 2f)), 12f) * 0.6f);
            pixels[y * 128 + x] = c;
        }
        t.SetPixels(pixels); t.Apply(); t.filterMode = FilterMode.Point;
        m.mainTexture = t; m.SetFloat("_Glossiness", key == "rawBatter198" ? 0.24f : 0.07f);
        FoodSurfaces[key] = m;
        return m;
    }

    /// <summary>
    /// Revolves a plate profile over 40 segments (π/20 each) with separate x and z radii. yy[3..5]
    /// are overwritten from height so the rim follows the parameter, and rr values of 0 close the
    /// bottom and the inner floor at 0.02.
    /// </summary>
    private static void RawPlate(Builder b, float rx, float rz, float height)
    {
        float[] rr = { 0f, 0.75f, 0.89f, 1f, 1.02f, 0.96f, 0.88f, 0f };
        float[] yy = { 0f, 0f, 0.012f, 0f, 0f, 0f, 0.02f, 0.02f }; yy[3] = height; yy[4] = height + 0.007f; yy[5] = height + 0.012f;
        for (int k = 0; k < rr.Length - 1; k++) for (int i = 0; i < 40; i++)
        {
            float a = i * Mathf.PI / 20f, c = (i + 1) * Mathf.PI / 20f;
            b.Quad("ceramic195", P(Mathf.Cos(a) * rx * rr[k], yy[k], Mathf.Sin(a) * rz * rr[k]),
                P(Mathf.Cos(a) * rx * rr[k + 1], yy[k + 1], Mathf.Sin(a) * rz * rr[k + 1]),
                P(Mathf.Cos(c) * rx * rr[k + 1], yy[k + 1], Mathf.Sin(c) * rz * rr[k + 1]),
                P(Mathf.Cos(c) * rx * rr[k], yy[k], Mathf.Sin(c) * rz * rr[k]));
        }
    }

    private static void RawSwirl(Builder b, Vector3 p, float radius, float seed)
    {
        // Each band is an arc 4 mm wide covering 20 steps of 0.105 rad (about 2.1 rad), at 0.40,
        // 0.62 and 0.84 of radius. The 2.1 rad offset between bands staggers the arcs, and the
        // outer edge sits 1 mm higher.
        for (int band = 0; band < 3; band++) for (int i = 0; i < 20; i++)
        {
            float a = i * 0.105f + seed + band * 2.1f, c = (i + 1) * 0.105f + seed + band * 2.1f;
            float rr = radius * (0.40f + band * 0.22f);
            Vector3 d0 = P(Mathf.Cos(a), 0f, Mathf.Sin(a)), d1 = P(Mathf.Cos(c), 0f, Mathf.Sin(c));
            b.SurfaceQuad("rawBatter198", p + d0 * (rr - 0.002f), p + d0 * (rr + 0.002f) + P(0f, 0.001f, 0f),
                p + d1 * (rr + 0.002f) + P(0f, 0.001f, 0f), p + d1 * (rr - 0.002f), Vector3.up, Vector3.up, Vector3.up, Vector3.up);
        }
        for (int i = 0; i < 9; i++)
        {
            float a = i * 2.399f;
            Round(b, "rawPore198", p + P(Mathf.Cos(a) * radius * 0.8f, 0.0006f, Mathf.Sin(a) * radius * 0.8f), P(0.0015f, 0.0004f, 0.0015f), i);
        }
    }

    /// <summary>
    /// Builds an 8 mm slab from an octagon with trimmed corners as a fan around p. Each edge gets a
    /// top triangle, a side quad and a bottom triangle, and the top and bottom winding are opposite
    /// so each faces outward.
    /// </summary>
    private static void RawCracker(Builder b, Vector3 p, int seed)
    {
        Vector3[] outline = {
            P(-0.039f, 0f, -0.047f), P(0.036f, 0f, -0.045f), P(0.049f, 0f, -0.035f), P(0.048f, 0f, 0.036f),
            P(0.038f, 0f, 0.046f), P(-0.037f, 0f, 0.048f), P(-0.049f, 0f, 0.033f), P(-0.048f, 0f, -0.036f) };
        for (int i = 0; i < 8; i++)
        {
            Vector3 a = p + outline[i], c = p + outline[(i + 1) % 8];
            Vector3 up = P(0f, 0.004f, 0f), down = P(0f, -0.004f, 0f);
            b.Tri("rawDough198", p + up, c + up, a + up); b.Quad("rawDough198", a + down, a + up, c + up, c + down);
            b.Tri("rawDough198", p + down, a + down, c + down);
        }
    }
}
