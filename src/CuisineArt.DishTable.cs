/*
 * Builds individually authored food models procedurally by emitting triangles, quads and rods into
 * a Builder, selecting each material by its string name. IndividualFood maps ids 1 to 22 to
 * hand-placed compositions and passes any other id to IndividualFoodLate. IndividualFoodLast
 * covers ids 45 to 65 and throws for anything else. The shape helpers Tube, Fern, Leaf and
 * CrepePocket share no state. Each one builds local points, turns them by a yaw quaternion and
 * adds the anchor position, so callers only choose placement, size and heading.
 */
using System;
using BepInEx;
using UnityEngine;

namespace HearthTable
{
    internal static partial class CuisineArt
    {
        /// <summary>
        /// Sweeps a ring of 20 angle steps along 13 stations, from along = 0 to 1 over the length,
        /// then closes both ends with triangle fans. When open is set, the ends use the darkcut
        /// material and get a scatter of cream bits instead of the tube's own material.
        /// </summary>
        private static void Tube(Builder b, string mat, Vector3 p, float length, float radius, float bend, float turn, bool open)
        {
            Quaternion rot = Quaternion.Euler(0f, turn, 0f);
            // For example, with radius 0.021 and bend 0.031, the middle station (along 0.5) has
            // the full radius and sits 0.031 off the axis in local z. Both end stations shrink to
            // 0.91 × 0.021 ≈ 0.019 and sit on the axis, giving a tapered, curved casing.
            Func<int, int, Vector3> q = (k, j) =>
            {
                float along = k / 12f; float angle = j * Mathf.PI / 10f;
                float scale = radius * (0.91f + 0.09f * Mathf.Sin(along * Mathf.PI));
                return p + rot * P((along - 0.5f) * length, Mathf.Sin(angle) * scale, Mathf.Cos(angle) * scale + Mathf.Sin(along * Mathf.PI) * bend);
            };
            // Step j = 20 reaches angle 2π, so the last column of quads meets the first and the
            // ring is closed. That makes 12 × 20 = 240 quads in all.
            for (int k = 0; k < 12; k++) for (int j = 0; j < 20; j++)
            {
                float a0 = j * Mathf.PI / 10f, a1 = (j + 1) * Mathf.PI / 10f;
                // The normals come from the ring angle only, ignoring taper and bend, so shading
                // stays smooth around the tube. Each quad's j edge gets n0 and its j + 1 edge gets
                // n1, so neighbouring quads share normals.
                Vector3 n0 = rot * P(0f, Mathf.Sin(a0), Mathf.Cos(a0)), n1 = rot * P(0f, Mathf.Sin(a1), Mathf.Cos(a1));
                b.SurfaceQuad(mat, q(k, j), q(k + 1, j), q(k + 1, j + 1), q(k, j + 1), n0, n0, n1, n1);
            }
            for (int end = 0; end < 2; end++)
            {
                // The cap centre lies on the axis at ±length/2. The bend term is sin(0) or sin(π)
                // there, so the end rings are centred on it.
                Vector3 cap = p + rot * P((end - 0.5f) * length, 0f, 0f);
                for (int j = 0; j < 20; j++)
                    b.Tri(open ? "darkcut" : mat, cap, q(end * 12, j + (end == 0 ? 1 : 0)), q(end * 12, j + (end == 0 ? 0 : 1)));
                // The 0.001 offset pushes each bit just past its own cap, so it does not sit
                // exactly in the cap plane. Stepping r × 2.4 radians scatters the eight bits
                // within about 0.6 of the radius.
                if (open) for (int r = 0; r < 8; r++) Cut(b, "cream", "cream", cap + rot * P(end == 0 ? -0.001f : 0.001f, Mathf.Sin(r * 2.4f) * radius * 0.6f, Mathf.Cos(r * 2.4f) * radius * 0.61f), P(0.004f, 0.008f, 0.009f), turn, r);
            }
        }

        /// <summary>
        /// The scale s multiplies only the rotated offsets, never p, so the fern grows or shrinks
        /// about its anchor.
        /// </summary>
        private static void Fern(Builder b, Vector3 p, float turn, float s)
        {
            Quaternion rot = Quaternion.Euler(0f, turn, 0f);
            // For t from 0 to 1, the stem runs from z = −0.077 to −0.019 with a small sine wobble
            // in x and y. It is drawn as 10 rod segments.
            Func<float, Vector3> sp = t => p + rot * P(Mathf.Sin(t * 3f) * 0.008f, Mathf.Sin(t * 3f) * 0.004f, -0.077f + t * 0.058f) * s;
            for (int i = 0; i < 10; i++) b.Rod("fernCooked134", sp(i / 10f), sp((i + 1) / 10f), 0.004f * s, 9);
            // The coil starts at angle −π/2, which is local (0, 0.003, −0.019), level in z with
            // the stem's end. It sweeps 6.8 rad, a little over one turn, while its radius shrinks
            // from 0.019 to 0.019 × 0.25.
            Func<float, Vector3> fr = t => { float f = -Mathf.PI / 2f + t * 6.8f; float r = 0.019f * (1f - t * 0.75f); return p + rot * P(Mathf.Cos(f) * r, 0.003f, Mathf.Sin(f) * r) * s; };
            // The rod radius thins along the coil, from 0.004 on the first segment to 0.004 − 21 ×
            // 0.000055 ≈ 0.0028 on the 22nd (before scaling by s).
            for (int i = 0; i < 22; i++) b.Rod("fernCooked134", fr(i / 22f), fr((i + 1) / 22f), (0.004f - i * 0.000055f) * s, 9);
        }
        /// <summary>
        /// Builds a midrib from tail (−0.5 × size) to a raised tip (+0.6 × size). Each of its five
        /// segments gets one triangle per side, fanning out from the segment's start point.
        /// </summary>
        private static void Leaf(Builder b, Vector3 p, float size, float turn)
        {
            Quaternion rot = Quaternion.Euler(0f, turn, 0f);
            Vector3 tip = p + rot * P(0f, 0.018f, size * 0.6f), tail = p + rot * P(0f, 0f, -size * 0.5f);
            for (int i = 0; i < 5; i++)
            {
                float a = i / 5f, c = (i + 1) / 5f;
                Vector3 s0 = Vector3.Lerp(tail, tip, a), s1 = Vector3.Lerp(tail, tip, c);
                // Half-width peaks where a = 0.4, since sin(0.5π) = 1, giving 0.32 × size. At the
                // tail segment (a = 0) it is sin(0.1π) × 0.32 × size ≈ 0.099 × size, so the leaf
                // widens and then narrows.
                float ex = Mathf.Sin((a + 0.1f) * Mathf.PI) * size * 0.32f;
                b.Tri("leaf", s0, s1, s0 + rot * P(ex, -0.008f, 0.008f));
                // The first two vertices are swapped relative to the other side because the outer
                // point is mirrored (−ex). This keeps both halves wound the same way.
                b.Tri("green", s1, s0, s0 + rot * P(-ex, -0.006f, 0.008f));
            }
            b.Rod("fernRidge134", tail, tip, 0.0015f, 5);
        }
        /// <summary>
        /// Builds a quarter disc, since 16 steps of π/32 only reach π/2. It has a humped top, a
        /// flat bottom at height 0.003 and a wall on the curved rim.
        /// </summary>
        private static void CrepePocket(Builder b, Vector3 p, float turn)
        {
            Quaternion rot = Quaternion.Euler(0f, turn, 0f);
            // The top height is 0.009 + 0.020 × sin(2a) × sin(πr/0.122), which is 0.009 along both
            // straight edges, at the centre and at the rim. For example, r = 0.061 and a = π/4
            // give the peak, 0.029.
            Func<float, float, bool, Vector3> q = (r, a, top) => p + rot * P(Mathf.Cos(a) * r, top ? 0.009f + 0.020f * Mathf.Sin(a * 2f) * Mathf.Sin(r / 0.122f * Mathf.PI) : 0.003f, Mathf.Sin(a) * r);
            for (int ri = 0; ri < 7; ri++) for (int ai = 0; ai < 16; ai++)
            {
                float r0 = ri * 0.122f / 7f, r1 = (ri + 1) * 0.122f / 7f, a0 = ai * Mathf.PI / 32f, a1 = (ai + 1) * Mathf.PI / 32f;
                b.Quad("crust", q(r0, a0, true), q(r0, a1, true), q(r1, a1, true), q(r1, a0, true));
                // The bottom quads list their corners in the reverse order of the top quads, so
                // the two faces wind opposite ways.
                b.Quad("crust", q(r0, a0, false), q(r1, a0, false), q(r1, a1, false), q(r0, a1, false));
                // On the outer ring (ri 6, r1 = 0.122) the top falls back to 0.009, so the berry
                // wall is 0.006 tall. A doughSoft rod runs along its upper edge.
                if (ri == 6) { b.Quad("berry", q(r1, a0, false), q(r1, a0, true), q(r1, a1, true), q(r1, a1, false)); b.Rod("doughSoft", q(r1, a0, true), q(r1, a1, true), 0.003f, 7); }
            }
            // Layer 0 traces the a = 0 edge and layer 1 the a = π/2 edge with crust rods along the
            // top surface, marking the two straight seams.
            for (int layer = 0; layer < 2; layer++) for (int ri = 0; ri < 7; ri++) { float a = layer * Mathf.PI / 2f; b.Rod("crust", q(ri * 0.122f / 7f, a, true), q((ri + 1) * 0.122f / 7f, a, true), 0.005f, 8); }
        }

        /// <summary>
        /// Builds the model for ids 1 to 22 and returns true for each of them. Any other id goes to
        /// IndividualFoodLate, which decides the result.
        /// </summary>
        private static bool IndividualFood(Builder b, int id)
        {
            switch (id)
            {
                case 1:
                    Vessel(b, 0.156f, 0.099f, "stewGold", "clay", 28);
                    Cut(b, "roast", "cut", P(-0.040f, 0.103f, -0.018f), P(0.125f, 0.050f, 0.064f), -21f, 1);
                    Cut(b, "roast", "cut", P(0.063f, 0.098f, 0.036f), P(0.093f, 0.046f, 0.058f), 46f, 2);
                    MushroomSlice(b, P(-0.040f, 0.096f, 0.073f), 0.78f, 31f, false);
                    MushroomSlice(b, P(0.060f, 0.095f, -0.071f), 0.62f, -61f, false);
                    return true;
                case 2:
                    Cut(b, "roast", "roast", P(-0.022f, 0.071f, -0.025f), P(0.213f, 0.134f, 0.171f), -24f, 3);
                    Cut(b, "roast", "cut", P(0.068f, 0.024f, 0.090f), P(0.153f, 0.035f, 0.061f), -28f, 1);
                    for (int i = 0; i < 5; i++) Ribbon(b, "glazeHoney", P(-0.071f + i * 0.030f, 0.133f, -0.019f), 0.063f, 0.006f, 65f, 0.012f, 0.002f);
                    WholeMushroom(b, P(-0.110f, 0.018f, 0.090f), 0.78f, "cap_crust", Quaternion.Euler(35f, 0f, 24f));
                    return true;
                case 3:
                    Vessel(b, 0.137f, 0.118f, "porridge", "stoneBowl134", 28);
                    // Five roast pieces lie on an arc of radius 0.073 centred at x = −0.015,
                    // running from −0.4 to 1.44 rad. Each piece is turned by −a degrees so it
                    // follows the arc, and each is 0.005 shorter than the one before.
                    for (int i = 0; i < 5; i++) { float a = -0.4f + i * 0.46f; Cut(b, "roast", "cut", P(Mathf.Cos(a) * 0.073f - 0.015f, 0.114f, Mathf.Sin(a) * 0.073f), P(0.059f - i * 0.005f, 0.027f, 0.045f), -a * Mathf.Rad2Deg, 2); }
                    MushroomSlice(b, P(-0.058f, 0.115f, -0.026f), 0.90f, 88f, false);
                    return true;
                case 4:
                    Vessel(b, 0.115f, 0.074f, "berry", "clay", 24);
                    // Eight clusters of six berries each. Cluster centres sit at radius 0.062,
                    // spaced by 2.4 rad steps, and alternate between heights 0.068 and 0.076.
                    for (int i = 0; i < 8; i++) { float a = i * 2.4f; Vector3 cp = P(Mathf.Cos(a) * 0.062f, 0.068f + (i % 2) * 0.008f, Mathf.Sin(a) * 0.062f); for (int j = 0; j < 6; j++) Berry(b, "berry", cp + P(Mathf.Cos(j * 2.4f) * 0.007f, (j % 2) * 0.005f, Mathf.Sin(j * 2.4f) * 0.007f), 0.014f); }
                    Ribbon(b, "berry", P(0.005f, 0.074f, -0.004f), 0.13f, 0.013f, 22f, 0.023f, 0.004f);
                    return true;
                case 5:
                    Vessel(b, 0.148f, 0.089f, "sauce", "clay", 26);
                    // Column i % 3 − 1 and row i / 3 − 1 fill a 3 × 3 grid. Only i = 0 to 7 are
                    // used, so the corner at column 1, row 1 stays empty; for example, i = 7 lands
                    // at x = 0, z = 0.052.
                    for (int i = 0; i < 8; i++) Cut(b, "roast", "cut", P((i % 3 - 1) * 0.056f, 0.089f + (i % 2) * 0.008f, (i / 3 - 1) * 0.052f), P(0.068f, 0.025f, 0.039f), i * 43f, 3);
                    MushroomSlice(b, P(-0.073f, 0.103f, 0.025f), 0.72f, 21f, false);
                    MushroomSlice(b, P(0.058f, 0.101f, -0.024f), 0.83f, 106f, false);
                    return true;
                case 6:
                    WholeMushroom(b, P(-0.028f, 0.014f, -0.001f), 1.42f, "cap_roast", Quaternion.Euler(22f, 0f, 13f));
                    WholeMushroom(b, P(0.029f, 0.020f, -0.029f), 1.06f, "cap_crust", Quaternion.Euler(-31f, 17f, -28f));
                    MushroomSlice(b, P(0.015f, 0.026f, 0.045f), 1.08f, -20f, false);
                    Ribbon(b, "glazeHoney", P(-0.046f, 0.081f, -0.009f), 0.05f, 0.005f, 40f, 0.014f, 0.002f);
                    return true;
                case 7:
                    Vessel(b, 0.145f, 0.111f, "stewRed", "clay", 24);
                    // Every third ribbon (i = 0, 3, 6, 9) uses cut instead of roast. The heights
                    // cycle through 0.110, 0.115 and 0.120.
                    for (int i = 0; i < 11; i++) Ribbon(b, i % 3 == 0 ? "cut" : "roast", P(Mathf.Sin(i * 2.4f) * 0.072f, 0.110f + (i % 3) * 0.005f, Mathf.Cos(i * 2.4f) * 0.068f), 0.087f, 0.019f, i * 31f, 0.017f, 0.012f);
                    MushroomSlice(b, P(0.060f, 0.124f, 0.037f), 0.67f, 51f, false);
                    MushroomSlice(b, P(-0.053f, 0.122f, -0.038f), 0.66f, -57f, false);
                    return true;
                case 8:
                    Vessel(b, 0.161f, 0.067f, "porridge", "stoneBowl134", 28);
                    Cut(b, "roast", "cut", P(-0.067f, 0.074f, -0.015f), P(0.084f, 0.030f, 0.090f), -13f, 2);
                    Cut(b, "roast", "cut", P(0.021f, 0.073f, -0.048f), P(0.096f, 0.034f, 0.064f), 38f, 0);
                    Cut(b, "roast", "cut", P(0.066f, 0.072f, 0.044f), P(0.079f, 0.028f, 0.080f), -37f, 1);
                    for (int i = 0; i < 3; i++) { Cut(b, "carrotSkin134", "carrotCut134", P(-0.034f + i * 0.032f, 0.071f, 0.080f), P(0.014f, 0.013f, 0.054f), -23f, 1); Berry(b, "blue", P(-0.088f + i * 0.043f, 0.069f, -0.073f), 0.015f); }
                    return true;
                case 9:
                    Vessel(b, 0.140f, 0.083f, "orange", "clay", 28);
                    for (int i = 0; i < 3; i++) Cut(b, "carrotSkin134", "carrotCut134", P((i - 1) * 0.055f, 0.088f, 0.024f), P(0.041f, 0.026f, 0.088f), i * 41 - 45, 2);
                    MushroomSlice(b, P(-0.007f, 0.083f, -0.068f), 0.92f, 12f, false);
                    return true;
                case 10:
                    Cut(b, "roast", "darkcut", P(-0.04f, 0.064f, -0.037f), P(0.192f, 0.119f, 0.112f), -11f, 0);
                    // Each of the three tiers moves 0.036 further along both x and z. Of the ten
                    // small bits on each tier, those at i = 0, 3, 6 and 9 are carrotSkin134.
                    for (int tier = 0; tier < 3; tier++) { Vector3 c = P(0.012f + tier * 0.036f, 0.023f, 0.044f + tier * 0.036f); Cut(b, "roast", "darkcut", c, P(0.169f, 0.031f, 0.061f), -11f, 0); for (int i = 0; i < 10; i++) Cut(b, i % 3 == 0 ? "carrotSkin134" : "cut", "cream", c + P(Mathf.Sin(i * 2.4f) * 0.055f, 0.016f, Mathf.Cos(i * 2.4f) * 0.016f), P(0.007f, 0.003f, 0.006f), i * 29f, i); }
                    Berry(b, "blue", P(-0.111f, 0.018f, 0.059f), 0.022f);
                    return true;
                case 11:
                    Vessel(b, 0.135f, 0.096f, "stewDark", "stoneBowl134", 24);
                    Cut(b, "roast", "cut", P(-0.041f, 0.100f, 0.031f), P(0.116f, 0.049f, 0.071f), 29f, 3);
                    Cut(b, "roast", "cut", P(0.044f, 0.102f, -0.039f), P(0.078f, 0.046f, 0.075f), -33f, 0);
                    WholeMushroom(b, P(-0.060f, 0.079f, -0.060f), 0.66f, "cap_roast", Quaternion.Euler(32f, 0f, 20f));
                    for (int i = 0; i < 4; i++) Berry(b, "blue", P(0.071f - i * 0.024f, 0.092f, 0.061f + (i % 2) * 0.013f), 0.019f);
                    return true;
                case 12:
                    Vessel(b, 0.158f, 0.070f, "stewGold", "clay", 30);
                    for (int i = 0; i < 7; i++) { float a = i * 0.38f; Ribbon(b, "orange", P(Mathf.Cos(a) * 0.035f, 0.071f, Mathf.Sin(a) * 0.033f), 0.067f, 0.005f, i * 27f, 0.015f, 0.001f); }
                    MushroomSlice(b, P(-0.071f, 0.077f, -0.030f), 0.86f, -17f, false);
                    MushroomSlice(b, P(0.069f, 0.075f, 0.038f), 0.67f, 76f, false);
                    return true;
                case 13:
                    Vessel(b, 0.142f, 0.095f, "stewDark", "clay", 26);
                    for (int i = 0; i < 4; i++) Cut(b, "cream", "mushroomCut134", P(Mathf.Sin(i * 1.7f) * 0.074f, 0.096f, Mathf.Cos(i * 1.7f) * 0.071f), P(0.053f, 0.020f, 0.040f), i * 59f, 2);
                    MushroomSlice(b, P(0.001f, 0.099f, 0.005f), 0.95f, 37f, false);
                    return true;
                case 14:
                    Vessel(b, 0.167f, 0.091f, "sauce", "clay", 28);
                    // The two tubes bend with opposite signs (0.031 and −0.020), so they curve
                    // away from each other.
                    Tube(b, "sausageSkin134", P(-0.059f, 0.090f, -0.020f), 0.155f, 0.021f, 0.031f, 78f, false);
                    Tube(b, "sausageSkin134", P(0.056f, 0.091f, 0.010f), 0.141f, 0.019f, -0.020f, 71f, false);
                    for (int i = 0; i < 3; i++) { Cut(b, "roast", "cut", P((i - 1) * 0.054f, 0.089f, 0.066f), P(0.038f, 0.026f, 0.043f), i * 41, 3); Cut(b, "cream", "cream", P((i - 1) * 0.052f, 0.092f, -0.074f), P(0.031f, 0.018f, 0.032f), i * 33, 2); }
                    return true;
                case 15:
                    Vessel(b, 0.133f, 0.060f, "cream", "clay", 28);
                    // Both profile arrays have six entries, one per profile point, at a height
                    // offset of 0.015.
                    b.Lathe("cream", P(0f, 0.015f, 0f), new[] { 0f, 0.111f, 0.106f, 0.081f, 0.043f, 0f }, new[] { 0.026f, 0.026f, 0.049f, 0.065f, 0.076f, 0.078f }, 28);
                    for (int i = 0; i < 5; i++) Ribbon(b, "pale", P(-0.040f + i * 0.020f, 0.088f - Mathf.Abs(i - 2) * 0.006f, 0.005f), 0.116f, 0.005f, 86f, 0.012f, 0.002f);
                    Cut(b, "carrotSkin134", "carrotCut134", P(0.085f, 0.059f, -0.021f), P(0.023f, 0.009f, 0.025f), 24f, 2);
                    return true;
                case 16:
                    RichHotpot(b);
                    return true;
                case 17:
                    Vessel(b, 0.126f, 0.121f, "stewDark", "clay", 24);
                    for (int i = 0; i < 6; i++) Ribbon(b, "porridge", P(Mathf.Cos(i * 0.73f) * 0.038f, 0.109f, Mathf.Sin(i * 0.73f) * 0.038f), 0.060f, 0.005f, i * 39f, 0.015f, 0.001f);
                    Cut(b, "cream", "cream", P(-0.041f, 0.116f, -0.037f), P(0.056f, 0.022f, 0.043f), -14f, 1);
                    Cut(b, "cream", "cream", P(0.044f, 0.115f, 0.043f), P(0.035f, 0.017f, 0.047f), 71f, 2);
                    return true;
                case 18:
                    Cut(b, "roast", "roast", P(-0.022f, 0.042f, -0.017f), P(0.235f, 0.071f, 0.116f), 24f, 1);
                    Cut(b, "roast", "cut", P(0.060f, 0.018f, 0.079f), P(0.146f, 0.028f, 0.063f), 33f, 3);
                    for (int i = 0; i < 3; i++) Cut(b, "crust", "cream", P(-0.096f + i * 0.053f, 0.019f, 0.098f), P(0.047f, 0.039f, 0.055f), i * 30f, 2);
                    return true;
                case 19:
                    for (int layer = 0; layer < 3; layer++)
                    {
                        // Three open tubes sit at z = −0.085, 0 and 0.085, with a matching x shift
                        // of ±0.013, so the rolls are staggered.
                        Vector3 bp = P((layer - 1) * 0.013f, 0.041f, (layer - 1) * 0.085f);
                        Tube(b, "rollMeat", bp, 0.237f, 0.033f, 0.008f, -9f, true);
                        // Three cream strands run from x = −0.132 to −0.096 at heights −0.009, 0
                        // and 0.009. They cross the negative end of the tube, which lies near
                        // −0.1185 before its −9° turn.
                        for (int i = 0; i < 3; i++) b.Rod("cream", bp + P(-0.132f, (i - 1) * 0.009f, 0.002f), bp + P(-0.096f, (i - 1) * 0.009f, 0.002f), 0.003f, 7);
                        Ribbon(b, "sauce", bp + P(0.008f, 0.033f, 0f), 0.164f, 0.006f, -9f, 0.004f, 0.001f);
                    }
                    return true;
                case 20:
                    Vessel(b, 0.118f, 0.079f, "onionConfit134", "stoneBowl134", 26);
                    for (int i = 0; i < 39; i++)
                    {
                        // Angle steps of 2.399 rad, close to the golden angle, scatter the
                        // ribbons. The radius cycles 0.014, 0.031, 0.048 and 0.065 with i % 4, and
                        // the height rises 0.007 after each block of 14 (i / 14 gives 0, 1 or 2).
                        float a = i * 2.399f, r = 0.014f + (i % 4) * 0.017f;
                        Ribbon(b, i % 3 == 0 ? "onionGlaze134" : "onionConfit134", P(Mathf.Cos(a) * r, 0.074f + (i / 14) * 0.007f, Mathf.Sin(a) * r), 0.079f, 0.007f, i * 137f, 0.028f, 0.010f);
                    }
                    MushroomSlice(b, P(0.042f, 0.097f, -0.028f), 0.32f, 38f, false);
                    return true;
                case 21:
                    // The four pieces form a 2 × 2 grid at x = ±0.0385 and z = ±0.0315. Here i / 2
                    // is integer division, so it is 0 or 1.
                    for (int i = 0; i < 4; i++) Cut(b, "roast", "cut", P((i % 2 - 0.5f) * 0.077f, 0.022f, (i / 2 - 0.5f) * 0.063f), P(0.103f, 0.033f, 0.075f), i * 39, 3);
                    for (int i = 0; i < 13; i++) Ribbon(b, i % 3 == 0 ? "roast" : "cut", P(Mathf.Cos(i * 2.4f) * 0.065f, 0.038f + (i % 3) * 0.008f, Mathf.Sin(i * 2.4f) * 0.049f), 0.117f, 0.020f, i * 37f, 0.023f, 0.017f);
                    for (int i = 0; i < 4; i++) Ribbon(b, "glazeHoney", P(-0.052f + i * 0.032f, 0.068f, -0.024f), 0.047f, 0.005f, 71f, 0.008f, 0.001f);
                    Ribbon(b, "pale", P(-0.078f, 0.028f, 0.049f), 0.073f, 0.007f, 90f, 0.024f, 0.008f);
                    return true;
                case 22:
                    Sorbet(b);
                    return true;
                default:
                    // Ids outside 1 to 22 fall through to IndividualFoodLate.
                    return IndividualFoodLate(b, id);
            }
        }

        /// <summary>
        /// Handles ids 45 to 65. It either builds the model and returns true or throws, so it never
        /// returns false.
        /// </summary>
        private static bool IndividualFoodLast(Builder b, int id)
        {
            switch (id)
            {
                case 45:
                    OatCake(b);
                    return true;
                case 46:
                    Gratin(b);
                    return true;
                case 47:
                    Cut(b, "roast", "roast", P(-0.049f, 0.062f, -0.028f), P(0.186f, 0.112f, 0.117f), 20f, 1);
                    for (int i = 0; i < 3; i++) Cut(b, "roast", "cut", P(-0.005f + i * 0.031f, 0.020f, 0.048f + i * 0.037f), P(0.154f, 0.029f, 0.060f), 18f, 1);
                    Leaf(b, P(-0.115f, 0.016f, 0.071f), 0.081f, -34f);
                    Leaf(b, P(-0.079f, 0.015f, 0.107f), 0.069f, 23f);
                    Cut(b, "crust", "cream", P(0.115f, 0.019f, -0.025f), P(0.086f, 0.030f, 0.092f), -11f, 0);
                    Grains(b, P(0.115f, 0.035f, -0.025f), 13, 0.025f, 0.7f);
                    for (int i = 0; i < 4; i++) Berry(b, "lingonSkin134", P(0.083f + i * 0.016f, 0.015f, 0.062f + (i % 2) * 0.008f), 0.017f);
                    return true;
                case 48:
                    Vessel(b, 0.153f, 0.078f, "breakfast134", "clay", 30);
                    Grains(b, P(0f, 0.070f, 0f), 96, 0.125f, 3.4f);
                    // The nine lingonberries follow 2.4 rad steps, and their radius cycles through
                    // 0.029, 0.045 and 0.061 with i % 3.
                    for (int i = 0; i < 9; i++) { float a = i * 2.4f; Berry(b, "lingonSkin134", P(Mathf.Cos(a) * (0.029f + (i % 3) * 0.016f), 0.078f, Mathf.Sin(a) * (0.029f + (i % 3) * 0.016f)), 0.018f); }
                    Ribbon(b, "berry", P(0.065f, 0.075f, -0.041f), 0.074f, 0.009f, -41f, 0.021f, 0.001f);
                    return true;
                case 49:
                    HoneyMushrooms(b);
                    return true;
                case 50:
                    HoneyCarrots(b);
                    return true;
                case 51:
                    Vessel(b, 0.139f, 0.061f, "broth", "clay", 26);
                    // Four pieces sit at quarter turns, shifted by 0.4 rad, at radius 0.071. Each
                    // is turned by −a degrees to face along the ring.
                    for (int i = 0; i < 4; i++) { float a = i * Mathf.PI / 2f + 0.4f; Cut(b, "cream", "mushroomCut134", P(Mathf.Cos(a) * 0.071f, 0.070f, Mathf.Sin(a) * 0.071f), P(0.063f, 0.044f, 0.082f), -a * Mathf.Rad2Deg, 2); }
                    MushroomSlice(b, P(0.003f, 0.077f, 0.004f), 0.96f, 14f, false);
                    MushroomSlice(b, P(-0.036f, 0.088f, 0.057f), 0.55f, -42f, false);
                    return true;
                case 52:
                    MountainGrill(b);
                    return true;
                case 53:
                    for (int i = 0; i < 4; i++)
                    {
                        // The four slabs form a 2 × 2 grid, and each sits 0.005 higher than the
                        // one before so they overlap in a stack. Only the last slab (i = 3) uses
                        // variant 2.
                        Vector3 cp = P((i % 2 - 0.5f) * 0.099f, 0.010f + i * 0.005f, (i / 2 - 0.5f) * 0.093f);
                        Cut(b, "crust", "doughSoft", cp, P(0.115f, 0.017f, 0.090f), i * 11 - 9, i == 3 ? 2 : 0);
                        for (int j = 0; j < 8; j++) Cut(b, "scorch", "scorch", cp + P(Mathf.Sin(j * 2.4f) * 0.038f, 0.009f, Mathf.Cos(j * 2.4f) * 0.026f), P(0.003f, 0.001f, 0.003f), j * 21, 3);
                    }
                    return true;
                case 54:
                    SeekerBalls(b);
                    return true;
                case 55:
                    MeatCrepe(b);
                    return true;
                case 56:
                    CustardTart(b);
                    return true;
                case 57:
                    Vessel(b, 0.153f, 0.092f, "berryReduction134", "stoneBowl134", 28);
                    Cut(b, "roast", "cut", P(-0.057f, 0.111f, -0.019f), P(0.069f, 0.049f, 0.146f), -24f, 1);
                    Cut(b, "roast", "cut", P(0.023f, 0.108f, -0.003f), P(0.064f, 0.043f, 0.156f), -10f, 3);
                    Cut(b, "roast", "cut", P(0.081f, 0.104f, 0.015f), P(0.049f, 0.038f, 0.120f), 17f, 2);
                    Fern(b, P(-0.060f, 0.105f, 0.087f), 55f, 0.76f);
                    return true;
                case 58:
                    VineJelly(b);
                    return true;
                case 59:
                    FernSaute(b);
                    return true;
                case 60:
                    Cut(b, "roast", "roast", P(-0.020f, 0.035f, -0.018f), P(0.235f, 0.063f, 0.179f), 13f, 3);
                    for (int i = 0; i < 5; i++) Ribbon(b, "scorch", P(-0.072f + i * 0.030f, 0.065f, -0.018f), 0.088f, 0.003f, 66f, 0.003f, 0.001f);
                    Cut(b, "roast", "cut", P(0.077f, 0.020f, 0.089f), P(0.102f, 0.035f, 0.062f), 21f, 2);
                    Grains(b, P(0.077f, 0.038f, 0.089f), 13, 0.021f, 2.4f);
                    Leaf(b, P(-0.112f, 0.013f, 0.049f), 0.080f, -38f);
                    Leaf(b, P(-0.063f, 0.012f, 0.096f), 0.068f, 14f);
                    return true;
                case 61:
                    Vessel(b, 0.162f, 0.069f, "oatBase134", "clay", 30);
                    Grains(b, P(0f, 0.062f, 0f), 113, 0.135f, 0.3f);
                    MushroomSlice(b, P(-0.062f, 0.071f, -0.030f), 0.92f, -23f, false);
                    MushroomSlice(b, P(0.052f, 0.072f, 0.042f), 0.84f, 64f, false);
                    WholeMushroom(b, P(0.068f, 0.050f, -0.061f), 0.65f, "cap_roast", Quaternion.Euler(58f, 26f, 15f));
                    Ribbon(b, "berryReduction134", P(-0.033f, 0.068f, 0.088f), 0.058f, 0.004f, 18f, 0.014f, 0.001f);
                    return true;
                case 62:
                    BerryCrepe(b);
                    return true;
                case 63:
                    // No Vessel call is made here, so the lathe profile placed at the origin forms
                    // the entire container.
                    b.Lathe("purple", Vector3.zero, new[] { 0f, 0.102f, 0.100f, 0.091f, 0.063f, 0f }, new[] { 0.005f, 0.005f, 0.047f, 0.102f, 0.142f, 0.146f }, 24);
                    Disc(b, "mushroomSoup", P(0f, 0.137f, 0f), 0.071f, 0.014f);
                    MushroomSlice(b, P(-0.020f, 0.153f, -0.014f), 0.55f, 22f, true);
                    MushroomSlice(b, P(0.026f, 0.154f, 0.019f), 0.41f, -39f, true);
                    for (int i = 0; i < 5; i++) Cut(b, "crust", "cream", P(Mathf.Cos(i * 2.4f) * 0.092f, 0.017f, Mathf.Sin(i * 2.4f) * 0.090f), P(0.021f, 0.016f, 0.025f), i * 48, 3);
                    return true;
                case 64:
                    WholeMushroom(b, P(-0.034f, 0.019f, -0.021f), 1.18f, "cap_purple", Quaternion.Euler(49f, -13f, 20f));
                    WholeMushroom(b, P(0.028f, 0.023f, -0.012f), 1.22f, "mushroomCut134", Quaternion.Euler(-36f, 32f, -27f));
                    MushroomSlice(b, P(-0.021f, 0.025f, 0.046f), 1.08f, -21f, true);
                    MushroomSlice(b, P(0.046f, 0.030f, 0.052f), 0.86f, 47f, false);
                    Ribbon(b, "mushroomSoup", P(0.006f, 0.013f, 0.029f), 0.095f, 0.012f, -16f, 0.020f, 0.002f);
                    return true;
                case 65:
                    Vessel(b, 0.132f, 0.113f, "creamSoup134", "stoneBowl134", 28);
                    for (int i = 0; i < 4; i++) Ribbon(b, "porridge", P(Mathf.Cos(i * 1.6f) * 0.034f, 0.104f, Mathf.Sin(i * 1.6f) * 0.034f), 0.076f, 0.009f, i * 47f, 0.023f, 0.002f);
                    MushroomSlice(b, P(-0.046f, 0.112f, -0.034f), 0.81f, -32f, true);
                    MushroomSlice(b, P(0.043f, 0.110f, 0.040f), 0.68f, 49f, true);
                    for (int i = 0; i < 5; i++) Cut(b, "cream", "mushroomCut134", P(Mathf.Cos(i * 2.4f) * 0.081f, 0.107f, Mathf.Sin(i * 2.4f) * 0.081f), P(0.019f, 0.009f, 0.024f), i * 34, 2);
                    return true;
                default:
                    // Any id not handled above ends here, and the exception message includes the
                    // id.
                    throw new InvalidOperationException("Food has no individually authored model: " + id);
            }
        }
    }
}
