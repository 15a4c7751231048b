/*
 * Generates procedural food meshes. RawOvenModel reads the number at the end of a dish id and
 * picks one of seven hard-coded raw oven dishes. It adds that dish's parts to a Builder, puts a
 * box collider on the root, finishes the mesh with RefinedPalette and caches the visual under the
 * id. Feast, OatCake, Sorbet and ColdSalad add dish geometry to a Builder supplied by the caller,
 * using shared pieces such as Slice, Roast, Mushroom and FoodRibbon. RefinedPalette extends the
 * tier palette with materials from FoodTexture, which checks the Materials cache under a refined_
 * key before painting a new texture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HearthTable
{
    internal static partial class CuisineArt
    {
        /// <summary>
        /// Geometry goes into visual through the Builder, and the collider goes on root. Ids with
        /// an unlisted number throw before any collider is added or anything is cached.
        /// </summary>
        private static GameObject RawOvenModel(GameObject root, GameObject visual, Dish d)
        {
            var b = new Builder(visual, d.id);
            // The id must hold more than five characters with an integer after the fifth.
            // Otherwise Substring or int.Parse throws before any geometry is built.
            int number = int.Parse(d.id.Substring(5));
            if (number == 29)
            {
                // Two parallel seven-entry arrays shape a turned base for this dish; a third
                // argument of 48 is passed with them.
                b.Lathe("rawDough198", Vector3.zero,
                    new[] { 0f, 0.1f, 0.13f, 0.132f, 0.12f, 0.108f, 0f },
                    new[] { 0.005f, 0.005f, 0.018f, 0.057f, 0.061f, 0.03f, 0.029f }, 48);
                CookedSheet(b, "rawMeat198", P(0f, 0.032f, 0f), 0.116f, 0.116f, 0.008f, 2f);
                for (int i = 0; i < 40; i++)
                {
                    // 2.399 radians is about the golden angle (137.5°), so successive pieces never
                    // line up in spokes and spread evenly over the disc.
                    float angle = i * 2.399f;
                    // i % 9 / 8f steps through nine rings from 0 to 1. For example, i = 17 gives
                    // 8/8, so the radius is 0.022 + 0.087 = 0.109. i = 9 gives 0, so the radius is
                    // 0.022.
                    float radius = 0.022f + 0.087f * (i % 9 / 8f);
                    var center = P(Mathf.Cos(angle) * radius, 0.043f, Mathf.Sin(angle) * radius);
                    // Every fifth piece (i = 0, 5, 10, ...) uses rawSlice198 as its first
                    // material. The seed i * 51 gives each piece its own fixed variation.
                    Cut(b, i % 5 == 0 ? "rawSlice198" : "rawMeat198", "rawMeat198", center,
                        P(0.013f, 0.007f, 0.009f), i * 51, 4);
                }
                // Two passes: the second turns its strips a quarter turn about y, across the
                // first, so together they weave a lattice.
                for (int axis = 0; axis < 2; axis++)
                    for (int strip = -3; strip <= 3; strip++)
                    {
                        // Seven strips sit 0.032 apart, from -0.096 to 0.096 across the pie.
                        float z = strip * 0.032f;
                        // This is the half-length of a chord of a 0.119 circle at offset z, so the
                        // strips stay inside the round crust. For strip ±3, z = 0.096 and half ≈
                        // 0.070; for strip 0, half = 0.119. Since |z| never exceeds 0.096, the
                        // square root stays real.
                        float half = Mathf.Sqrt(0.119f * 0.119f - z * z);
                        // x runs along the strip and y across it, setting its long edges 0.018
                        // apart; x also drives the small wobble in height and across.
                        Func<float, float, Vector3> corner = (x, y) =>
                        {
                            // Both wobbles have an amplitude of 0.0025. The lattice floats at
                            // 0.059, just above the filling's pieces at 0.043.
                            float across = z + y + Mathf.Sin(x * 17f) * 0.0025f, height = 0.059f + Mathf.Sin(x * 21f) * 0.0025f;
                            return axis == 0 ? P(x, height, across) : P(across, height, -x);
                        };
                        for (int j = 0; j < 14; j++)
                        {
                            // The strip is split into 14 equal segments from -half to half, so the
                            // ripple along x shows on every strip.
                            float x0 = -half + 2f * half * j / 14f;
                            float x1 = -half + 2f * half * (j + 1) / 14f;
                            // The corners go in order around the segment, with an upward normal at
                            // each vertex, so lighting treats the lattice as flat.
                            b.SurfaceQuad("rawDough198", corner(x0, -0.009f), corner(x0, 0.009f), corner(x1, 0.009f), corner(x1, -0.009f),
                                Vector3.up, Vector3.up, Vector3.up, Vector3.up);
                        }
                    }
                // Thirty crimps are spaced PI/15 (12°) apart on a 0.125 ring at lattice height,
                // tracing the pie's edge.
                for (int h = 0; h < 30; h++)
                {
                    float a = h * Mathf.PI / 15f;
                    var p = P(Mathf.Cos(a) * 0.125f, 0.059f, Mathf.Sin(a) * 0.125f);
                    Round(b, "rawDough198", p, P(0.009f, 0.004f, 0.008f), h);
                    // Each short rod runs radially from 0.005 inside to 0.004 outside the crimp
                    // center, 0.0035 above it, and marks a groove across the crimp.
                    b.Rod("rawPore198", p + P(Mathf.Cos(a) * -0.005f, 0.0035f, Mathf.Sin(a) * -0.005f),
                        p + P(Mathf.Cos(a) * 0.004f, 0.0035f, Mathf.Sin(a) * 0.004f), 0.00065f, 4);
                }
            }
            else if (number == 33)
            {
                RawPlate(b, 0.103f, 0.103f, 0.104f);
                // Twenty-four ribs are spaced 15° apart. Each slants outward from radius 0.087 at
                // y 0.02 to 0.1 at y 0.097.
                for (int i = 0; i < 24; i++)
                {
                    float a = i * Mathf.PI / 12f;
                    b.Rod("ceramic195", P(Mathf.Cos(a) * 0.087f, 0.02f, Mathf.Sin(a) * 0.087f),
                        P(Mathf.Cos(a) * 0.1f, 0.097f, Mathf.Sin(a) * 0.1f), 0.0018f, 5);
                }
                CookedSheet(b, "rawBatter198", P(0f, 0.077f, 0f), 0.09f, 0.09f, 0.005f, 0f);
                RawSwirl(b, P(0f, 0.083f, 0f), 0.072f, 1f);
                for (int i = 0; i < 15; i++)
                {
                    float angle = i * 2.399f;
                    // i % 4 cycles through four rings at 0.024, 0.037, 0.05 and 0.063.
                    float radius = 0.024f + (i % 4) * 0.013f;
                    var center = P(Mathf.Cos(angle) * radius, 0.083f, Mathf.Sin(angle) * radius);
                    Cut(b, "rawSlice198", "rawSlice198", center, P(0.003f, 0.001f, 0.004f), i * 51, 3);
                }
            }
            else if (number == 37)
            {
                CookedSheet(b, "rawDough198", P(0f, 0.008f, 0f), 0.14f, 0.13f, 0.005f, 1f);
                CookedSheet(b, "rawMeat198", P(0f, 0.018f, 0f), 0.091f, 0.084f, 0.004f, 1f);
                for (int i = 0; i < 22; i++)
                {
                    float angle = i * 2.399f;
                    // Four rings, from 0.019 to 0.085 in steps of 0.022, with the golden angle
                    // between consecutive pieces.
                    Cut(b, "rawMeat198", "rawMeat198", P(Mathf.Cos(angle) * (0.019f + i % 4 * 0.022f),
                        0.023f, Mathf.Sin(angle) * (0.019f + i % 4 * 0.022f)), P(0.057f, 0.014f, 0.034f), i * 39, 3);
                }
                // k picks one of four rings, each with its own radius and height: 0.14/0.011,
                // 0.127/0.025, 0.107/0.034 and 0.091/0.03. The cos(5a) and sin(5a) terms add five
                // lobes to the radius and height, and z is scaled by 0.93 to make the rim oval.
                Func<float, int, Vector3> rim = (a, k) => P(Mathf.Cos(a) * ((k == 0 ? 0.14f : k == 1 ? 0.127f : k == 2 ? 0.107f : 0.091f) + 0.004f * Mathf.Cos(a * 5f)),
                    (k == 0 ? 0.011f : k == 1 ? 0.025f : k == 2 ? 0.034f : 0.03f) + 0.002f * Mathf.Sin(a * 5f), Mathf.Sin(a) * ((k == 0 ? 0.14f : k == 1 ? 0.127f : k == 2 ? 0.107f : 0.091f) + 0.004f * Mathf.Cos(a * 5f)) * 0.93f);
                // k runs only to 2 because each band joins ring k to ring k+1, so all four rings
                // are used for three bands. Fifty segments of PI/25 close the full circle.
                for (int segment = 0; segment < 50; segment++)
                    for (int k = 0; k < 3; k++)
                    {
                        float angle = segment * Mathf.PI / 25f;
                        float next = (segment + 1) * Mathf.PI / 25f;
                        b.Quad("rawDough198", rim(angle, k), rim(angle, k + 1), rim(next, k + 1), rim(next, k));
                    }
                Fern(b, P(0.015f, 0.039f, -0.008f), 24f, 0.42f);
                Fern(b, P(-0.044f, 0.037f, 0.029f), -57f, 0.3f);
                Fern(b, P(0.052f, 0.036f, -0.029f), 97f, 0.3f);
            }
            else if (number == 45)
            {
                b.Lathe("rawDough198", Vector3.zero,
                    new[] { 0f, 0.105f, 0.122f, 0.121f, 0.08f, 0f },
                    new[] { 0.008f, 0.008f, 0.018f, 0.046f, 0.051f, 0.052f }, 40);
                // Thirteen berries sit on four golden-angle rings from 0.025 to 0.088.
                for (int i = 0; i < 13; i++)
                {
                    float angle = i * 2.399f;
                    float radius = 0.025f + (i % 4) * 0.021f;
                    Round(b, "berry195", P(Mathf.Cos(angle) * radius, 0.047f, Mathf.Sin(angle) * radius),
                        P(0.009f, 0.007f, 0.009f), i);
                }
                for (int i = 0; i < 52; i++)
                {
                    float angle = i * 2.399f;
                    // Eleven rings run from 0.011 to 0.105. i % 11 and the golden angle spread the
                    // 52 flakes over the top.
                    float radius = 0.011f + (i % 11) * 0.0094f;
                    var center = P(Mathf.Cos(angle) * radius, 0.052f, Mathf.Sin(angle) * radius);
                    Cut(b, i % 3 == 0 ? "rawSlice198" : "rawOat198", "rawOat198", center,
                        P(0.013f, 0.002f, 0.0055f), i * 43, 4);
                }
                for (int i = 0; i < 18; i++)
                {
                    float angle = i * 2.399f;
                    // Eighteen crumbs sit on the 0.118 edge. Their height steps through 0.025,
                    // 0.03, 0.035 and 0.04 so they cling down the side.
                    Cut(b, "rawOat198", "rawSlice198", P(Mathf.Cos(angle) * 0.118f,
                        0.025f + (i % 4) * 0.005f, Mathf.Sin(angle) * 0.118f), P(0.003f, 0.0015f, 0.003f), i * 37, 3);
                }
            }
            else if (number == 46)
            {
                RawPlate(b, 0.17f, 0.115f, 0.06f);
                // side takes only -1 and 1, placing two handles at ±0.167 on x.
                for (int side = -1; side <= 1; side += 2)
                    CookedSheet(b, "ceramic195", P(side * 0.167f, 0.047f, 0f), 0.049f, 0.04f, 0.012f, 1f);
                CookedSheet(b, "rawBatter198", P(0f, 0.028f, 0f), 0.148f, 0.094f, 0.01f, 1f);
                for (int side = -1; side <= 1; side++)
                    for (int front = -2; front <= 2; front++)
                    {
                        // This is a 3 × 5 grid of 15 toppings spaced 0.049 apart. Each row toward
                        // +x sits 0.002 higher, from 0.04 at front = -2 to 0.048 at front = 2.
                        var p = P(front * 0.049f, 0.04f + (front + 2) * 0.002f, side * 0.049f);
                        CookedSheet(b, "rawOat198", p, 0.035f, 0.03f, 0.003f, front + side);
                        // The second sheet sits 0.0028 above the first at the same spot, slightly
                        // smaller, so a rim of the first shows around it.
                        CookedSheet(b, "rawSlice198", p + P(0f, 0.0028f, 0f), 0.032f, 0.027f, 0.0015f, front + side);
                    }
                for (int i = 0; i < 9; i++)
                    MushroomSlice(b, P((i % 3 - 1) * 0.07f, 0.053f, (i / 3 - 1) * 0.06f), 0.35f, i * 43, false);
            }
            else if (number == 53)
            {
                for (int i = 0; i < 3; i++)
                {
                    // The three crackers step diagonally across the plate. Each one is 0.013
                    // higher than the last, so they overlap in a stack.
                    var center = P((i - 1) * 0.065f, 0.015f + i * 0.013f, (i - 1) * 0.029f);
                    RawCracker(b, center, i);
                    for (int p = 0; p < 9; p++)
                        Round(b, "rawPore198", center + P((p % 3 - 1) * 0.024f, 0.0042f, (p / 3 - 1) * 0.023f), P(0.0018f, 0.0005f, 0.0018f), p);
                    for (int g = 0; g < 15; g++)
                    {
                        float angle = g * 2.399f;
                        // The ring of 15 crumbs is slightly oval: 0.034 on x and 0.033 on z.
                        Cut(b, "rawOat198", "rawSlice198", center + P(Mathf.Cos(angle) * 0.034f, 0.0045f, Mathf.Sin(angle) * 0.033f),
                            P(0.002f, 0.0007f, 0.003f), g * 67, 3);
                    }
                }
            }
            else if (number == 56)
            {
                b.Lathe("rawDough198", Vector3.zero,
                    new[] { 0f, 0.067f, 0.091f, 0.099f, 0.092f, 0.08f, 0f },
                    new[] { 0.005f, 0.005f, 0.033f, 0.072f, 0.078f, 0.04f, 0.038f }, 40);
                for (int h = 0; h < 28; h++)
                {
                    float a = h * Mathf.PI / 14f;
                    // There are 28 ribs spaced PI/14 apart. Each rises from radius 0.071 at the
                    // foot to 0.097 near the top.
                    b.Rod("rawDough198", P(Mathf.Cos(a) * 0.071f, 0.012f, Mathf.Sin(a) * 0.071f),
                        P(Mathf.Cos(a) * 0.097f, 0.073f, Mathf.Sin(a) * 0.097f), 0.0024f, 6);
                }
                CookedSheet(b, "rawBatter198", P(0f, 0.048f, 0f), 0.08f, 0.08f, 0.004f, 1f);
                RawSwirl(b, P(0f, 0.053f, 0f), 0.063f, 3f);
                for (int i = 0; i < 10; i++)
                {
                    float angle = i * 2.399f;
                    float radius = 0.02f + (i % 3) * 0.018f;
                    Cut(b, "rawSlice198", "rawSlice198", P(Mathf.Cos(angle) * radius, 0.053f, Mathf.Sin(angle) * radius),
                        P(0.004f, 0.001f, 0.003f), i * 43, 3);
                }
            }
            else
                throw new InvalidOperationException("Missing raw oven model " + d.id);
            // Every raw oven dish gets the same 0.42 × 0.15 × 0.3 box, centered 0.06 up.
            Collider(root, P(0f, 0.06f, 0f), P(0.42f, 0.15f, 0.3f));
            // Finish is called only after all parts are added, and it receives the refined palette
            // for the dish's tier.
            b.Finish(RefinedPalette(d.tier));
            // The result is cached by id, so a later build of the same id overwrites the earlier
            // entry.
            Visuals[d.id] = visual;
            return visual;
        }

        private static void FoodRibbon(Builder b, string mat, Vector3 p, Quaternion rot, float length, float width, float curve, float rise)
        {
            // t runs from 0 to 1 along the ribbon's local x, centered on p. sin(t·PI) arches it up
            // by rise and bows it sideways by curve, both peaking at the middle. side ±1 sets the
            // two long edges half a width apart. rot is applied before adding p.
            Func<float, float, Vector3> point = (t, side) => p + rot *
                new Vector3((t - 0.5f) * length, Mathf.Sin(t * Mathf.PI) * rise + side * 0.001f,
                    Mathf.Sin(t * Mathf.PI) * curve + side * width * 0.5f);
            for (int s = 0; s < 12; s++)
            {
                // Each of the 12 steps covers 1/12 of the length, from t = a to t = c.
                float a = s / 12f, c = (s + 1) / 12f;
                var p0 = point(a, -1); var p1 = point(c, -1); var p2 = point(c, 1); var p3 = point(a, 1);
                // The top face comes first. The bottom face is 0.004 lower with reversed corner
                // order, so it faces the other way. The two quads after it close the long side
                // walls between the faces.
                b.Quad(mat, p0, p3, p2, p1);
                b.Quad(mat, p1 - Vector3.up * .004f, p2 - Vector3.up * .004f, p3 - Vector3.up * .004f, p0 - Vector3.up * .004f);
                b.Quad(mat, p0, p1, p1 - Vector3.up * .004f, p0 - Vector3.up * .004f);
                b.Quad(mat, p2, p3, p3 - Vector3.up * .004f, p2 - Vector3.up * .004f);
            }
        }

        /// <summary>
        /// Starts from the tier palette and adds or replaces thirteen keys. Keys made by
        /// FoodTexture get painted textures, and keys made by Mat get flat colors.
        /// </summary>
        private static Dictionary<string, Material> RefinedPalette(int tier)
        {
            var p = Palette(tier);
            p["roast"] = FoodTexture("roast", "874322", "C88750", false);
            p["cut"] = FoodTexture("cut", "BA8068", "E6C39C", true);
            p["darkcut"] = FoodTexture("darkcut", "835744", "B59375", true);
            p["crust"] = FoodTexture("crust", "B3762D", "F0C568", false);
            p["cream"] = FoodTexture("cream", "D9C399", "F2DEB6", true);
            p["sauce"] = Mat("refinedSauce", "864122", false);
            p["stewRed"] = Mat("referenceStewRed", "843A28", false);
            p["stewGold"] = Mat("referenceStewGold", "B78B4F", false);
            p["stewDark"] = Mat("referenceStewDark", "50382C", false);
            p["porridge"] = FoodTexture("porridge", "ADA18B", "DBCCAD", true);
            p["mushroomSoup"] = Mat("referenceMushroomSoup", "938486", false);
            p["rollMeat"] = FoodTexture("rollMeat", "763D2D", "B56F4D", false);
            p["doughSoft"] = FoodTexture("doughSoft", "BBA681", "EADABB", true);
            return p;
        }

        private static Material FoodTexture(string key, string dark, string light, bool flecks)
        {
            // On a cache hit, the stored material is returned unchanged and no texture is painted.
            if (Materials.TryGetValue("refined_" + key, out var m)) return m;
            m = Mat("refined_" + key, dark, false);
            // The cast assumes that Mat gives the material a Texture2D, and the 128 × 128 pixel
            // array below must match that texture's size for SetPixels.
            var tex = (Texture2D)m.mainTexture;
            // Both the seed and the noise offset depend only on key length. For example, roast,
            // crust and cream (five letters each) get the same pattern, differing only in color.
            var dc = C(dark); var lc = C(light); var random = new System.Random(902 + key.Length);
            var colors = new Color[128 * 128];
            for (int y = 0; y < 128; y++) for (int x = 0; x < 128; x++)
            {
                float noise = Mathf.PerlinNoise(x * .16f + key.Length, y * .19f);
                float ripple = Mathf.Sin(x * .34f + Mathf.Sin(y * .21f) * 2.7f);
                // With flecks, noise below 0.36 gives the pure dark color and noise above 0.86 the
                // pure light color, giving sharp patches. Without flecks, t stays between 0.12 and
                // 0.69, blending the noise with a wavy ripple.
                float t = flecks ? Mathf.Clamp01((noise - .36f) * 2f) : .12f + noise * .45f + Mathf.Max(0, ripple) * .12f;
                // Each pixel's brightness is scaled by a random factor between 0.94 and 1.04 for
                // grain.
                colors[y * 128 + x] = Color.Lerp(dc, lc, t) * (.94f + (float)random.NextDouble() * .1f);
            }
            // Apply uploads the pixels to the GPU. Without it, SetPixels changes only the CPU
            // copy.
            tex.SetPixels(colors); tex.Apply(); tex.filterMode = FilterMode.Bilinear;
            return m;
        }

        private static void Slice(Builder b, Vector3 p, float width, float height, float depth, string skin, string flesh, int seed)
        {
            // This outline forms a closed loop: a flat bottom at y 0, a short vertical edge up to
            // 0.25 of the height, and an arch whose peak reaches the full height.
            var points = new List<Vector3>();
            points.Add(new Vector3(-width * .5f, 0, 0));
            for (int i = 0; i <= 18; i++)
            {
                // a runs from PI down to 0 in 18 steps, tracing the arch from the left edge to the
                // right.
                float a = Mathf.PI - i * Mathf.PI / 18f;
                points.Add(new Vector3(Mathf.Cos(a) * width * .5f, height * .25f + Mathf.Sin(a) * height * .75f, 0));
            }
            points.Add(new Vector3(width * .5f, 0, 0));
            var center = new Vector3(0, height * .4f, 0);
            // The index wraps modulo the count, so the last point joins the first and closes the
            // bottom edge.
            for (int i = 0; i < points.Count; i++)
            {
                var a = points[i]; var c = points[(i + 1) % points.Count];
                // Each outline edge gets a side wall of the given depth along forward, plus front
                // and back triangles fanned from the center at 0.4 of the height.
                b.Quad(skin, p + a, p + a + Vector3.forward * depth, p + c + Vector3.forward * depth, p + c);
                b.Tri(skin, p + center, p + a, p + c);
                b.Tri(skin, p + center + Vector3.forward * depth, p + c + Vector3.forward * depth, p + a + Vector3.forward * depth);
                // The flesh face sits 0.001 in front of the back face. It is shrunk to 87% toward
                // the center, so a band of skin frames it.
                b.Tri(flesh, p + center + Vector3.forward * (depth + .001f), p + center + (c - center) * .87f + Vector3.forward * (depth + .001f), p + center + (a - center) * .87f + Vector3.forward * (depth + .001f));
            }
            // A fixed seed makes the speckles the same on every build for a given seed.
            var random = new System.Random(seed);
            for (int i = 0; i < 22; i++)
            {
                // Speckles stay within the middle 70% of the width and between 0.13 and 0.70 of
                // the height. They sit 0.003 in front of the flesh face.
                float x = ((float)random.NextDouble() - .5f) * width * .7f;
                float y = height * (.13f + (float)random.NextDouble() * .57f);
                var pp = p + new Vector3(x, y, depth + .003f);
                // The first rule that matches wins: every fourth speckle is cream, then seed 32
                // makes the rest gold, then every third is orange, and the rest are darkcut.
                string color = i % 4 == 0 ? "cream" : seed == 32 ? "gold" : i % 3 == 0 ? "orange" : "darkcut";
                b.Ellipsoid(color, pp, new Vector3(.013f + i % 3 * .005f, .008f + i % 4 * .004f, .004f), 6, 3);
            }
        }

        private static void Mushroom(Builder b, Vector3 p, float s)
        {
            // Food builds hand off entirely to WholeMushroom, and the early return skips the
            // stem-and-cap shapes below.
            if (b.IsFood)
            {
                WholeMushroom(b, p, s, "cap_crust");
                return;
            }
            // The stem rises 0.035·s. The cap is centered just above it at 0.039·s, and a flat
            // cream disc at 0.026·s forms the underside.
            b.Rod("cream", p, p + Vector3.up * .035f * s, .011f * s, 8);
            b.Ellipsoid(b.IsFood ? "cap_crust" : "crust", p + Vector3.up * .039f * s, new Vector3(.075f, .028f, .066f) * s, 12, 5);
            b.Ellipsoid("cream", p + Vector3.up * .026f * s, new Vector3(.058f, .007f, .051f) * s, 10, 3);
            if (b.IsFood)
                for (int i = 0; i < 12; i++)
                {
                    float a = i * Mathf.PI / 6f; var d = new Vector3(Mathf.Cos(a), 0, Mathf.Sin(a));
                    b.Rod("gill", p + Vector3.up * .022f * s + d * .008f * s, p + Vector3.up * .025f * s + d * .028f * s, .001f * s, 5);
                }
        }

        private static void Roast(Builder b, Vector3 p, Vector3 size, bool honey)
        {
            // The body is one ellipsoid whose radii are given by size.
            b.Ellipsoid("roast", p, size, 16, 9);
            if (b.IsFood)
            {
                if (honey)
                    for (int i = 0; i < 4; i++)
                    {
                        // Four glaze ribbons sit across the top at ±0.075 and ±0.225 of size.x. y
                        // follows the ellipse's top edge for a semi-axis of half of size.x, so the
                        // ribbons rest on the surface.
                        float x = (i - 1.5f) * size.x * .15f;
                        float y = size.y * .49f * Mathf.Sqrt(Mathf.Max(0, 1f - 4f * x * x / (size.x * size.x)));
                        // A 90° turn about y makes each ribbon run along z, at 0.31 of the roast's
                        // depth.
                        FoodRibbon(b, "glazeHoney", p + new Vector3(x, y, 0), Quaternion.Euler(0, 90, 0),
                            size.z * .31f, size.x * .034f, .003f, .001f);
                    }
                // Food builds stop here, so they get honey ribbons or nothing, never the strips
                // below.
                return;
            }
            for (int i = 0; i < 7; i++)
            {
                // Seven strips sit 0.1·size.x apart across the top. Their height follows an
                // ellipse with a semi-axis of 0.51·size.x, and since the widest strip is at
                // 0.3·size.x, the square root stays positive.
                float x = (i - 3) * size.x * .1f;
                float y = size.y * .48f * Mathf.Sqrt(1f - x / (size.x * .51f) * (x / (size.x * .51f)));
                // Honey roasts get crust-colored strips here, and the rest get sauce. Strip depth
                // alternates between 0.56 and 0.70 of size.z.
                b.Ellipsoid(honey && b.IsFood ? "glazeHoney" : honey ? "crust" : "sauce", p + new Vector3(x, y, .008f),
                    new Vector3(size.x * .14f, .008f, size.z * (.56f + i % 2 * .14f)), 10, 4);
            }
        }

        /// <summary>
        /// id picks the layout: 18, 29 and 41 each have a fixed plate, and any other id falls to
        /// the last branch.
        /// </summary>
        private static void Feast(Builder b, int id)
        {
            if (id == 18)
            {
                Roast(b, new Vector3(-.03f, .09f, -.03f), new Vector3(.22f, .17f, .21f), false);
                for (int i = 0; i < 3; i++)
                    Slice(b, new Vector3(.035f + i * .025f, .018f, .045f + i * .034f), .14f, .095f, .025f, "roast", "cut", id + i);
                for (int i = 0; i < 3; i++)
                    b.Ellipsoid("cream", new Vector3(-.105f + i * .04f, .03f, .11f), new Vector3(.048f, .048f, .075f), 10, 6);
            }
            else if (id == 29)
            {
                for (int i = 0; i < 3; i++)
                    Slice(b, new Vector3((i - 1) * .03f, .012f, -.095f + i * .09f), .24f, .155f, .065f, "crust", "darkcut", 29 + i);
                for (int i = 0; i < 4; i++)
                    b.Ellipsoid("gold", new Vector3(-.115f + i * .018f, .033f, .12f), Vector3.one * .029f, 8, 5);
            }
            else if (id == 41)
            {
                Roast(b, new Vector3(-.04f, .08f, -.02f), new Vector3(.2f, .14f, .23f), false);
                for (int i = 0; i < 2; i++)
                {
                    // Two small honey-glazed roasts sit side by side at x 0.082, 0.14 apart on z.
                    // Each has a cream rod along forward from its front.
                    var p = new Vector3(.082f, .048f, -.07f + i * .14f);
                    Roast(b, p, new Vector3(.085f, .078f, .12f), true);
                    b.Rod("cream", p + Vector3.forward * .04f, p + Vector3.forward * .084f, .01f, 8);
                }
                Herbs(b, new Vector3(-.074f, .122f, .07f));
                for (int i = 0; i < 5; i++)
                    b.Ellipsoid("berry", new Vector3(-.1f + i * .034f, .029f, .13f), Vector3.one * .027f, 8, 4);
            }
            else
            {
                for (int i = 0; i < 3; i++)
                    Slice(b, new Vector3(-.025f + i * .025f, .025f, -.09f + i * .065f), .2f, .115f, .04f, "roast", "cut", 47 + i);
                for (int i = 0; i < 2; i++)
                    Disc(b, "crust", new Vector3(-.107f, .015f + i * .026f, .045f), .064f, .025f);
                for (int i = 0; i < 4; i++)
                    b.Ellipsoid("green", new Vector3(.11f, .027f + i * .006f, -.06f + i * .037f), new Vector3(.062f, .022f, .057f), 8, 4);
                for (int i = 0; i < 5; i++)
                    b.Ellipsoid("berry", new Vector3(.068f + i % 2 * .022f, .044f, .075f + i * .014f), Vector3.one * .024f, 8, 4);
            }
        }

        private static void OatCake(Builder b)
        {
            b.Lathe("crust", Vector3.zero,
                new[] { 0f, 0.104f, 0.116f, 0.117f, 0.108f, 0f },
                new[] { 0.004f, 0.004f, 0.018f, 0.067f, 0.079f, 0.082f }, 40);
            // Seventy grains scatter over the top at 0.083, just above the cake.
            Grains(b, P(0f, 0.083f, 0f), 70, 0.095f, 1.7f);
            for (int i = 0; i < 12; i++)
            {
                // The 2.4 radian step is about the golden angle. The radius covers four rings from
                // 0.025 to 0.087.
                float angle = i * 2.4f; float radius = 0.025f + .062f * (i % 4) / 3f;
                Berry(b, "lingonSkin134", P(Mathf.Cos(angle) * radius, .082f, Mathf.Sin(angle) * radius), .013f);
            }
            for (int i = 0; i < 6; i++)
                Ribbon(b, "split", P(Mathf.Cos(i) * .07f, .084f, Mathf.Sin(i) * .07f), .028f, .0018f, i * 57, .003f, .001f);
        }

        private static void Sorbet(Builder b)
        {
            Vessel(b, .142f, .063f, "ice152", "clay", 32);
            for (int lump = 0; lump < 3; lump++)
            {
                // Three scoops sit 120° apart, turned 0.3 radians. The third is raised 0.008, and
                // the ring is slightly oval (0.051 on x, 0.047 on z).
                float angle = lump * Mathf.PI * 2f / 3f + .3f;
                var center = P(Mathf.Cos(angle) * .051f, .082f + (lump == 2 ? .008f : 0f), Mathf.Sin(angle) * .047f);
                Func<float, float, Vector3> sample = (u, v) =>
                {
                    // The lumpy factor varies the radius by at most ±6%, from two crossed waves in
                    // u and v.
                    float lumpy = 1f + .035f * Mathf.Sin(v * 13f + u * 21f) + .025f * Mathf.Cos(v * 7f - u * 17f);
                    // u is the angle down from the top and v the angle around the vertical.
                    // Horizontal radius 0.063 and vertical radius 0.061 make a slightly flattened
                    // sphere.
                    return center + P(Mathf.Sin(u) * Mathf.Cos(v) * .063f * lumpy, Mathf.Cos(u) * .061f * lumpy,
                        Mathf.Sin(u) * Mathf.Sin(v) * .063f * lumpy);
                };
                for (int band = 0; band < 15; band++)
                    for (int segment = 0; segment < 36; segment++)
                    {
                        // u stops at 0.7·PI (126°), so each scoop is a dome open below its
                        // equator, resting in the vessel.
                        float u0 = band * Mathf.PI * .7f / 15f, u1 = (band + 1) * Mathf.PI * .7f / 15f;
                        float v0 = segment * Mathf.PI * 2f / 36f, v1 = (segment + 1) * Mathf.PI * 2f / 36f;
                        var p0 = sample(u0, v0); var p1 = sample(u0, v1); var p2 = sample(u1, v1); var p3 = sample(u1, v0);
                        // The normals point straight out from the scoop center and ignore the
                        // lumps, so the shading stays smooth.
                        b.SurfaceQuad("ice152", p0, p1, p2, p3, (p0 - center).normalized, (p1 - center).normalized,
                            (p2 - center).normalized, (p3 - center).normalized);
                    }
                for (int ridge = 0; ridge < 7; ridge++)
                    for (int step = 0; step < 10; step++)
                    {
                        // Seven ridges start at u 0.4 through 1.48. Each steps 10 short rods
                        // around v with a slight downward drift. The 0.67 offset per ridge
                        // staggers them around the scoop.
                        float u = .4f + ridge * .18f;
                        float v = .35f + step * .075f + ridge * .67f;
                        b.Rod("iceRidge152", sample(u, v) + Vector3.up * .001f,
                            sample(u + .025f, v + .073f) + Vector3.up * .001f, .0014f, 5);
                    }
                for (int i = 0; i < 15; i++)
                {
                    float around = i * Mathf.PI * 2f / 15f;
                    // Fifteen chunks ring each scoop's lower edge, 0.021 below its center,
                    // blending it into the vessel.
                    Cut(b, "ice152", "iceRidge152", center + P(Mathf.Cos(around) * .056f, -.021f, Mathf.Sin(around) * .056f),
                        P(.024f, .016f, .022f), i * 24, 3);
                }
            }
            Berry(b, "blue", P(.102f, .067f, .036f), .017f);
        }

        private static void ColdSalad(Builder b)
        {
            Bowl(b, Vector3.zero, .158f, .072f, "stoneBowl134", 32);
            for (int i = 0; i < 78; i++)
            {
                // The square root of (i+0.5)/78 spaces the 78 ribbons at equal area per ribbon out
                // to a radius of 0.092, so the middle is not crowded.
                float angle = i * 2.399f; float radius = .092f * Mathf.Sqrt((i + .5f) / 78f);
                // Height falls as radius grows, forming a mound. At r = 0 y is 0.134, and at the
                // outer ribbon (r ≈ 0.0917) y is about 0.092.
                float sideY = .079f + .055f * (1f - radius / .12f);
                Ribbon(b, i % 3 == 0 ? "onionWhite152" : "onionGreen152", P(Mathf.Cos(angle) * radius, sideY, Mathf.Sin(angle) * radius),
                    .085f + i % 4 * .012f, .012f + i % 3 * .003f, i * 47, .016f + i % 3 * .006f, .007f);
            }
            for (int i = 0; i < 19; i++)
            {
                float angle = i * 2.4f + .8f; float radius = .03f + (i % 4) * .025f;
                // Nineteen mushroom ribbons lie on top at 0.105 to 0.119. Every third uses
                // cap_saute and the rest mushroomCut134.
                Ribbon(b, i % 3 == 0 ? "cap_saute" : "mushroomCut134", P(Mathf.Cos(angle) * radius, .105f + i % 3 * .007f, Mathf.Sin(angle) * radius),
                    .069f, .011f, i * 79, .008f, .004f);
            }
            for (int i = 0; i < 6; i++)
                for (int k = 0; k < 4; k++)
                {
                    float angle = i * 1.7f;
                    // Each of the six clusters holds four berries in a 2 × 2 group: k % 2 shifts a
                    // berry sideways, and k / 2 raises it 0.006.
                    Berry(b, "gold", P(Mathf.Cos(angle) * .1f + k % 2 * .008f, .081f + k / 2 * .006f, Mathf.Sin(angle) * .092f + k % 2 * .007f), .012f);
                }
        }
    }
}
