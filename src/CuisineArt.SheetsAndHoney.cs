/*
 * Emits plated dishes into a Builder from parametric surfaces. GlazedCarrot and CookedSheet are
 * shared parts, a tapering carrot tube and a wavy disc sheet, that the dish methods combine with
 * Cut, Ribbon and MushroomSlice. HoneySkin turns any function from (u, v) in [0, 1]² to a position
 * into a grid of smooth-shaded quads. The honey dishes pass it functions that reuse the carrot
 * radius formula or the mushroom cap profile, pushed slightly outward so the coat lies on the
 * food. Gleam strips sample a coat's own function over a narrow band, and each whole carrot and
 * mushroom also gets a puddle on the plate.
 */
using System;
using UnityEngine;

namespace HearthTable
{
    internal static partial class CuisineArt
    {
        // Glazed carrot: tapered skin, cut face, fine lines and sparse glaze.
        // The radius narrows continuously toward the tail.
        private static void GlazedCarrot(Builder b, Vector3 p, Quaternion rot, float s)
        {
            // at(k, j) places ring k of 9 along x, from -0.09 to 0.09 before scaling by s, and
            // side j of 14 around it. The radius falls from 0.0255 at the thick end to 0.0035 at
            // the tail, and sin(uπ) bows the middle up by 0.003 and sideways by 0.005.
            const int longitudinal = 9, radial = 14;
            Func<int, int, Vector3> at = (k, j) =>
            {
                float u = k / (float)longitudinal;
                float a = j * Mathf.PI * 2f / radial;
                float r = 0.022f * Mathf.Pow(1f - u, 0.72f) + 0.0035f;
                return p + rot * (new Vector3((u - .5f) * .18f, Mathf.Sin(a) * r + Mathf.Sin(u * Mathf.PI) * .003f, Mathf.Cos(a) * r + Mathf.Sin(u * Mathf.PI) * .005f) * s);
            };
            // On the last side j + 1 is 14, a full turn, which lands back on the j = 0 point and
            // closes the tube.
            for (int k = 0; k < longitudinal; k++)
                for (int j = 0; j < radial; j++) b.Quad("carrotSkin134", at(k, j), at(k + 1, j), at(k + 1, j + 1), at(k, j + 1));
            // Only the thick end at x = -0.09 is capped, with a fan in the cut-face material.
            for (int j = 0; j < radial; j++)
                b.Tri("carrotCut134", p + rot * new Vector3(-.09f * s, 0f, 0f), at(0, j + 1), at(0, j));
            for (int i = 1; i < longitudinal - 1; i++)
            {
                // The skin's own radius and bow, at (0.96, ±0.28) of the radius, so each line lies
                // on the surface rather than inside it.
                float u = i / (float)longitudinal, r = 0.022f * Mathf.Pow(1f - u, 0.72f) + 0.0035f, bow = Mathf.Sin(u * Mathf.PI);
                // Lines are drawn only for rings 1 to 7. Because 0.96² + 0.28² = 1, both ends lie
                // exactly on the radius-r circle across the top.
                b.Rod("carrotLine134", p + rot * (new Vector3((u - .5f) * .18f, r * .96f + bow * .003f, -r * .28f + bow * .005f) * s), p + rot * (new Vector3((u - .5f) * .18f + .002f, r * .96f + bow * .003f, r * .28f + bow * .005f) * s), 0.0007f * s, 5);
            }
            for (int i = 0; i < 4; i++)
            {
                // Glaze blobs sit at u = 0.15, 0.31, 0.47 and 0.63, all before the narrow tail,
                // each raised 0.004 above the local skin.
                float u = .15f + i * .16f, r = 0.022f * Mathf.Pow(1f - u, .72f) + .0035f, bow = Mathf.Sin(u * Mathf.PI);
                b.Ellipsoid("carrotGlaze134", p + rot * (new Vector3((u - .5f) * .18f, r + bow * .003f + .004f, .004f + bow * .005f) * s), new Vector3(.023f, .0015f, .009f) * s, 8, 4);
            }
        }


        // Shared thin disc-shaped sheet of flatbread/mushroom-pancake.
        private static void CookedSheet(Builder b, string mat, Vector3 p, float rx, float rz, float thick, float seed)
        {
            // Each of the 40 wedges gets five top rings at height thick, one side-wall quad from 0
            // to thick, and one bottom triangle to p.
            const int seg = 40;
            // The outline wobbles by ±3.3% in x with seven lobes and by ±4.5% in z with nine. The
            // surface ripple is 0.0014 times r, so it vanishes at the centre, and seed shifts the
            // lobes so that sheets differ.
            Func<float, float, float, Vector3> at = (r, a, y) => p + P(
                Mathf.Cos(a) * rx * r * (1 + .033f * Mathf.Sin(a * 7 + seed)),
                y + .0014f * r * Mathf.Sin(a * 5 + seed),
                Mathf.Sin(a) * rz * r * (1 + .045f * Mathf.Sin(a * 9 + seed)));
            for (int j = 0; j < seg; j++)
            {
                float a0 = j * Mathf.PI * 2 / seg, a1 = (j + 1) * Mathf.PI * 2 / seg;
                for (int k = 0; k < 5; k++)
                {
                    // At k = 0 the inner ring has r = 0 and collapses to one point, so the first
                    // quad of each wedge degenerates into the triangle that closes the top centre.
                    float r0 = k / 5f, r1 = (k + 1) / 5f;
                    b.Quad(mat, at(r0, a0, thick), at(r0, a1, thick), at(r1, a1, thick), at(r1, a0, thick));
                }
                b.Quad(mat, at(1, a0, 0), at(1, a0, thick), at(1, a1, thick), at(1, a1, 0));
                // The base rim uses at(1, a, 0), which carries the same ripple as the wall's lower
                // edge, so the wall and base share edge points.
                b.Tri(mat, p, at(1, a0, 0), at(1, a1, 0));
            }
        }

        // Geometry descriptions: Mushroom Pancake, Volcanic Galette and Meat Crêpe.
        private static void MushroomJeon(Builder b)
        {
            // Two thin, mushroom-topped pancakes stacked with an offset.
            for (int l = 0; l < 2; l++)
            {
                // The layers sit at (-0.05, 0.008, -0.0455) and (0.05, 0.024, 0.0455). The upper
                // base is 0.004 above the lower sheet's top at 0.020.
                Vector3 p = P((l - .5f) * .1f, .008f + l * .016f, (l - .5f) * .091f);
                CookedSheet(b, "pancake141", p, .103f, .084f, .012f, l * 2.1f);
                for (int j = 0; j < 7; j++)
                {
                    float a = j * 2.4f, r = .022f + j % 3 * .018f;
                    Vector3 c = p + P(Mathf.Cos(a) * r, .012f, Mathf.Sin(a) * r);
                    // Pieces sit at height 0.012, the sheet's top, spiralling by 2.4 radians on
                    // radii 0.022, 0.040 and 0.058.
                    Cut(b, "roast", "cut", c, P(.02f, .005f, .012f), j * 71, 3);
                }
                // Two slices side by side.
                MushroomSlice(b, p + P(-.032f, .012f, -.011f), .47f, 24 + l * 45);
                MushroomSlice(b, p + P(.026f, .013f, .022f), .43f, -53 + l * 28);
                for (int j = 0; j < 6; j++)
                {
                    float a = j * 1.07f + l;
                    // The rim ribbons sit just inside the 0.103 by 0.084 outline. Because Euler
                    // takes degrees, -a * 57 turns each ribbon by roughly its angle so it follows
                    // the edge.
                    Ribbon(b, "pancake141", p + P(Mathf.Cos(a) * .097f, .009f, Mathf.Sin(a) * .079f), .023f, .003f, -a * 57f, .004f, .001f);
                }
            }
        }

        private static void VolcanicGalette(Builder b)
        {
            // The base is the ready galette, not skin over a hidden item.
            CookedSheet(b, "pastry141", P(0, .006f, 0), .145f, .135f, .009f, .6f);
            // The sauce is a smaller sheet whose base at 0.017 is just above the pastry top at
            // 0.015.
            CookedSheet(b, "sauce", P(0, .017f, 0), .103f, .093f, .008f, 1.8f);
            // rim(a, k) gives profile ring k with radii 0.141, 0.127, 0.102 and 0.088 and heights
            // 0.016, 0.033, 0.049 and 0.035. The crust therefore rises inward to a crest at k = 2
            // and then turns down on the inner side, with z squashed to 93% and a five-lobe wave
            // on every ring.
            Func<float, int, Vector3> rim = (a, k) =>
                P(Mathf.Cos(a) * ((k == 0 ? .141f : k == 1 ? .127f : k == 2 ? .102f : .088f) + .006f * Mathf.Cos(a * 5 + .4f)),
                  (k == 0 ? .016f : k == 1 ? .033f : k == 2 ? .049f : .035f) + .004f * Mathf.Sin(a * 5 + .4f),
                  Mathf.Sin(a) * ((k == 0 ? .141f : k == 1 ? .127f : k == 2 ? .102f : .088f) + .006f * Mathf.Cos(a * 5 + .4f)) * .93f);
            // 60 segments around and three bands between the four profile rings.
            for (int j = 0; j < 60; j++) for (int k = 0; k < 3; k++)
                b.Quad("pastry141", rim(j * Mathf.PI * 2 / 60, k), rim(j * Mathf.PI * 2 / 60, k + 1), rim((j + 1) * Mathf.PI * 2 / 60, k + 1), rim((j + 1) * Mathf.PI * 2 / 60, k));
            for (int j = 0; j < 11; j++)
            {
                float a = j * 2.4f;
                Vector3 c = P(Mathf.Cos(a) * (.022f + j % 3 * .021f), .034f + j % 2 * .006f, Mathf.Sin(a) * (.022f + j % 3 * .019f));
                // Each of the 11 pieces is a wide roast ribbon with a narrow cut ribbon 0.005
                // above it at the same turn.
                Ribbon(b, "roast", c, .068f, .027f, j * 53, .014f, .014f);
                Ribbon(b, "cut", c + P(.002f, .005f, 0), .042f, .005f, j * 53, .009f, .005f);
            }
            Fern(b, P(.008f, .04f, .013f), 32, .43f);
            // Each rod runs from the outer foot of the rim (k = 0) to the crest (k = 2) 0.11
            // radians further round, so it crosses the crust diagonally.
            for (int j = 0; j < 5; j++) { var a = j * Mathf.PI * 2 / 5 + .09f; b.Rod("crust", rim(a, 0), rim(a + .11f, 2), .0014f, 6); }
        }

        private static void MeatCrepe(Builder b)
        {
            // Cylinders, not a boxed lattice: a rolled crêpe skin with a visible seam.
            for (int l = 0; l < 2; l++)
            {
                float length = l == 0 ? .239f : .142f;
                Vector3 p = P(l == 0 ? -.02f : .045f, .034f, (l - .5f) * .099f);
                Quaternion rot = Quaternion.Euler(0, l == 0 ? -13 : 12, 0);
                // at(t, a) is an elliptical tube along local x. t from 0 to 1 spans the length and
                // a is the angle, with half-height 0.025, half-width 0.045 and small ripples.
                Func<float, float, Vector3> at = (t, a) => p + rot * P((t - .5f) * length, .025f * Mathf.Sin(a) * (1 + .04f * Mathf.Sin(t * 13f)), .045f * Mathf.Cos(a) * (1 + .03f * Mathf.Sin(t * 16f + a)));
                for (int j = 0; j < 16; j++) for (int k = 0; k < 32; k++)
                {
                    float t0 = j / 16f, t1 = (j + 1) / 16f, a0 = k * Mathf.PI / 16f, a1 = (k + 1) * Mathf.PI / 16f;
                    // (sin a / 0.025, cos a / 0.045) is the gradient of the ellipse, so it gives
                    // the exact outward normal of the unrippled cross-section.
                    Vector3 n0 = rot * P(0, Mathf.Sin(a0) / .025f, Mathf.Cos(a0) / .045f).normalized;
                    Vector3 n1 = rot * P(0, Mathf.Sin(a1) / .025f, Mathf.Cos(a1) / .045f).normalized;
                    b.SurfaceQuad("crepe141", at(t0, a0), at(t1, a0), at(t1, a1), at(t0, a1), n0, n0, n1, n1);
                }
                for (int e = 0; e < 2; e++)
                {
                    Vector3 c = p + rot * P((e - .5f) * length, 0, 0);
                    // The t = 0 cap swaps its two rim points relative to t = 1, so both end fans
                    // face outward.
                    for (int k = 0; k < 32; k++) b.Tri("darkcut", c, at(e, (k + (e == 0 ? 1 : 0)) * Mathf.PI / 16f), at(e, (k + (e == 0 ? 0 : 1)) * Mathf.PI / 16f));
                    for (int j = 0; j < 11; j++)
                    {
                        // The 11 filling pieces lie at 0.32, 0.53 or 0.74 of the ellipse and 0.001
                        // beyond the cap. Their skin and face are equal, so Cut takes its cooked
                        // path whenever Flesh accepts the material.
                        float a = j * 2.4f, r = .32f + j % 3 * .21f;
                        Vector3 s = c + rot * P(e == 0 ? -.001f : .001f, Mathf.Sin(a) * .022f * r, Mathf.Cos(a) * .04f * r);
                        Cut(b, j % 3 == 0 ? "mushroomCut134" : "cut", j % 3 == 0 ? "mushroomCut134" : "cut", s, P(.004f, .007f, .011f), l == 0 ? -13 : 12, j);
                    }
                    for (int j = 0; j < 50; j++)
                    {
                        // The angle runs from 0 to 10.5 radians, about 1.7 turns, while the scale
                        // grows from 0.18 to about 0.95. This draws a rolled-layer spiral 0.002
                        // beyond each cap.
                        float a = j * .21f, n = (j + 1) * .21f;
                        float ra = .18f + .073f * a;
                        float rn = .18f + .073f * n;
                        Vector3 s0 = c + rot * P(e == 0 ? -.002f : .002f, Mathf.Sin(a) * .024f * ra, Mathf.Cos(a) * .044f * ra);
                        Vector3 s1 = c + rot * P(e == 0 ? -.002f : .002f, Mathf.Sin(n) * .024f * rn, Mathf.Cos(n) * .044f * rn);
                        b.Rod("crepe141", s0, s1, .0017f, 6);
                    }
                }
                for (int j = 0; j < 15; j++)
                {
                    // The seam is a row of 15 rods at angle 1.03 running the full length.
                    b.Rod("pastry141", at(j / 15f, 1.03f), at((j + 1) / 15f, 1.03f), .0017f, 6);
                }
            }
        }
        private static void VineJelly(Builder b)
        {
            // Dome: a rippled jelly mold rising from a flat base and rounding inward to its top.
            float[] rr = { 0, .086f, .109f, .111f, .101f, .091f, .077f, .04f, 0 }, y = { .007f, .007f, .018f, .033f, .075f, .105f, .121f, .126f, .128f };
            // Across nine profile rings the radius goes from 0 at the base centre out to 0.111 at
            // height 0.033 and back to 0 at the top, 0.128. The six-lobe term flutes the sides by
            // ±6.5%.
            Func<int, float, Vector3> at = (k, a) => P(Mathf.Cos(a) * rr[k] * (1 + .065f * Mathf.Cos(a * 6)), y[k], Mathf.Sin(a) * rr[k] * (1 + .065f * Mathf.Cos(a * 6)));
            for (int j = 0; j < rr.Length - 1; j++) for (int k = 0; k < 60; k++)
            {
                float a0 = k * Mathf.PI * 2 / 60, a1 = (k + 1) * Mathf.PI * 2 / 60;
                float dr = rr[j + 1] - rr[j], dy = y[j + 1] - y[j];
                // This vector is perpendicular to the profile step (dr, dy). The flat base band
                // (dy = 0, dr = 0.086) therefore gets a straight-down normal and the top bands
                // face mostly up; the flutes are ignored.
                Vector3 n = P(Mathf.Cos(a0) * dy, -dr, Mathf.Sin(a0) * dy).normalized;
                Vector3 m = P(Mathf.Cos(a1) * dy, -dr, Mathf.Sin(a1) * dy).normalized;
                b.SurfaceQuad("jelly141", at(j, a0), at(j + 1, a0), at(j + 1, a1), at(j, a1), n, n, m, m);
            }
            // x cycles -0.022, 0, 0.022, and integer j / 3 puts the first three berries at z
            // -0.013 and the last two at 0.013, just above the top at 0.128.
            for (int j = 0; j < 5; j++) Berry(b, "berry", P((j % 3 - 1) * .022f, .131f, (j / 3 - .5f) * .026f), .018f);
        }
        
        private static void HoneySkin(Builder b, string material, Func<float, float, Vector3> at, int nu, int nv)
        {
            // Normals come from central differences of 0.001, clamped to [0, 1] at the patch
            // edges. Where the cross product collapses, as at a puddle centre where every u maps
            // to one point, normalized gives zero and the normal falls back to up.
            Func<float, float, Vector3> n = (u, v) =>
            {
                Vector3 du = at(Mathf.Min(1, u + .001f), v) - at(Mathf.Max(0, u - .001f), v);
                Vector3 dv = at(u, Mathf.Min(1, v + .001f)) - at(u, Mathf.Max(0, v - .001f));
                Vector3 m = Vector3.Cross(du, dv).normalized;
                return m.sqrMagnitude < .1f ? Vector3.up : m;
            };
            for (int j = 0; j < nu; j++) for (int k = 0; k < nv; k++)
                {
                    float u0 = j / (float)nu, u1 = (j + 1) / (float)nu, v0 = k / (float)nv, v1 = (k + 1) / (float)nv;
                    string mat = material;
                    // Honey coats pick their material by position:
                    // an edge at the rims, thin near them, pooled streaks elsewhere.
                    if (material == "carrotHoney153")
                    {
                        // rim is the quad's parameter distance to the nearest patch edge. At u0 =
                        // v0 = 0.5 it is 0.45, so the sine decides: sin(8.5 + 4.5) = sin 13 ≈
                        // 0.42, which is above 0.35 and gives pool.
                        float rim = Mathf.Min(Mathf.Min(u0, 1f - u1), Mathf.Min(v0, 1f - v1));
                        mat = rim < .045f ? "honeyEdge154" : rim < .120f ? "honeyThin154" : (Mathf.Sin(u0 * 17f + v0 * 9f) > .35f ? "honeyPool154" : "honeyThin154");
                    }
                    if (material == "mushroomHoney153")
                    {
                        // The mushroom coat picks by v alone, which HoneyMushrooms uses as the
                        // fraction of cap radius: the outer 8% is edge and the next 14% thin. Any
                        // other material passes through unchanged.
                        mat = v0 > .92f ? "honeyEdge154" : v0 > .78f ? "honeyThin154" : (Mathf.Sin(u0 * 13f + v0 * 7f) > .4f ? "honeyPool154" : "honeyThin154");
                    }
                    b.SurfaceQuad(mat, at(u0, v0), at(u1, v0), at(u1, v1), at(u0, v1), n(u0, v0), n(u1, v0), n(u1, v1), n(u0, v1));
                }
        }

        private static void HoneyPuddle(Builder b, Vector3 p, float rx, float rz, int seed)
        {
            Func<float, float, Vector3> puddle = (u, v) =>
            {
                // u is the angle and v the fraction of the radius, with seeded three- and
                // five-lobe wobble. The height is 0.003 at the centre and falls to 0 at the edge,
                // v = 1.
                float a = u * Mathf.PI * 2f, r = 1.0f + .13f * Mathf.Sin(a * 3f + seed) + .09f * Mathf.Cos(a * 5f + seed);
                return p + P(Mathf.Cos(a) * rx * v * r, .003f * Mathf.Pow(Mathf.Max(0f, 1 - v * v), .55f), Mathf.Sin(a) * rz * v * r);
            };
            HoneySkin(b, "honeyDense154", puddle, 48, 12);
            // The gleam covers 0.08 to 0.32 of a turn near the rim. Its width is zero at both
            // ends, and it is lifted 0.00035 so it draws over the puddle.
            HoneySkin(b, "honeyGleam154", (u, v) => puddle(.08f + u * .24f, .84f + v * .06f * Mathf.Sin(u * Mathf.PI)) + Vector3.up * .00035f, 20, 4);
        }

        private static void HoneyCarrots(Builder b)
        {
            // Three whole carrots, each with a honey coat over its upper skin.
            for (int k = 0; k < 3; k++)
            {
                // Carrots step 0.055 along z, turn from -13 to 9 degrees and shrink in scale from
                // 0.96 to 0.84.
                Vector3 p = P(-.010f + k * .004f, .028f - k * .001f, (k - 1) * .055f);
                Quaternion rot = Quaternion.Euler(0, -13 + k * 11, 0);
                float s = .96f - k * .06f;
                int seed = k;
                GlazedCarrot(b, p, rot, s);
                Func<float, float, Vector3> skin = (u, v) =>
                {
                    // q spans 0.045 to 0.935 of the length, and the angle spans about 0.28 to 2.72
                    // radians, where sin a is positive, so the coat covers the upper side. r
                    // repeats GlazedCarrot's radius formula so the coat tracks the skin.
                    float q = .045f + u * .89f;
                    float a0 = .28f + .12f * Mathf.Sin(q * 21f + seed), a1 = 2.72f + .13f * Mathf.Sin(q * 17f + seed * 2);
                    float a = Mathf.Lerp(a0, a1, v);
                    float r = 0.022f * Mathf.Pow(1f - q, 0.72f) + 0.0035f;
                    float cut = Mathf.Sin(v * Mathf.PI) * Mathf.Sin(u * Mathf.PI);
                    // The coat stands 0.0006 off the skin at its border and up to 0.0024 in the
                    // middle, where cut peaks at 1.
                    float inner = .0006f + .0018f * Mathf.Sqrt(Mathf.Max(0, cut)) * (.72f + .28f * Mathf.Sin(q * 25f + a * 3f));
                    return p + rot * (P((q - .5f) * .18f, Mathf.Sin(a) * (r + inner) + Mathf.Sin(q * Mathf.PI) * .003f, Mathf.Cos(a) * (r + inner) + Mathf.Sin(q * Mathf.PI) * .005f) * s);
                };
                HoneySkin(b, "carrotHoney153", skin, 36, 20);
                // Gleams sample the coat function over a small window so they follow its curve.
                // Vector3.up is world up, added after rotation. Since rot only turns about y, -p.y
                // + 0.004 in the puddle offset below sets the puddle at world height 0.004.
                HoneySkin(b, "honeyGleam154", (u, v) => skin(.20f + u * .42f, .38f + v * .065f * Mathf.Sin(u * Mathf.PI)) + Vector3.up * .00035f, 26, 5);
                // A second, smaller glaze slick further along the back.
                HoneySkin(b, "honeyGleam154", (u, v) => skin(.70f + u * .10f, .42f + v * .043f * Mathf.Sin(u * Mathf.PI)) + Vector3.up * .00035f, 10, 4);
                // Glaze pooled on the plate beside the carrot.
                HoneyPuddle(b, p + rot * P(-.02f, -p.y + .004f, .018f), .043f * s, .013f * s, seed);
            }
            // A cut carrot piece in front.
            Cut(b, "carrotSkin134", "carrotCut134", P(.082f, .017f, .077f), P(.043f, .027f, .035f), 21, 2);
        }

        private static void HoneyMushrooms(Builder b)
        {
            // Three whole mushrooms, each cap under a thin honey coat, plus one slice.
            for (int m = 0; m < 3; m++)
            {
                // Mushrooms step 0.059 along x, alternate z between -0.03 and 0.035, and shrink in
                // scale from 1.18 to 1.06.
                Vector3 p = P((m - 1) * .059f, .010f, m % 2 * .065f - .03f);
                float s = 1.18f - m * .06f; int seed = m;
                WholeMushroom(b, p, s, m % 2 == 0 ? "cap_saute" : "cap_roast");
                Func<float, float, Vector3> skin = (u, v) =>
                {
                    float a = u * Mathf.PI * 2;
                    float cr = .038f + .003f * Mathf.Sin(a * 3 + seed) + .0018f * Mathf.Cos(a * 7 + seed);
                    // The cap profile is piecewise linear and continuous: 0.060 at the centre,
                    // 0.055 at rd 0.025 and 0.042 at rd 0.041, then a drop of 6 per unit. At the
                    // widest rd of about 0.0428 that gives 0.0312.
                    float rd = v * cr, y = rd < .025f ? .06f - rd * .20f : rd < .041f ? .055f - (rd - .025f) * .8125f : .042f - (rd - .041f) * 6f;
                    // At v = 1 the sine is still about 0.25, so the coat stays near 0.001 thick at
                    // the rim.
                    float thin = .0006f + .0018f * Mathf.Sin(v * Mathf.PI * .92f) * (.75f + .25f * Mathf.Sin(a * 3 + v * 8));
                    // s scales only the offset from p, not p itself.
                    return p + P(Mathf.Cos(a) * rd, y + thin, Mathf.Sin(a) * rd) * s;
                };
                HoneySkin(b, "mushroomHoney153", skin, 56, 18);
                HoneySkin(b, "honeyGleam154", (u, v) => skin(.18f + u * .22f, .48f + v * .075f * Mathf.Sin(u * Mathf.PI)) + Vector3.up * .0004f, 26, 5);
                HoneySkin(b, "honeyGleam154", (u, v) => skin(.57f + u * .065f, .72f + v * .065f * Mathf.Sin(u * Mathf.PI)) + Vector3.up * .0004f, 12, 4);
                // Dense honey patch on one side under the cap.
                HoneySkin(b, "honeyDense154", (u, v) =>
                {
                    // The patch is centred 0.70 radians round and narrows from 0.65 to 0.28
                    // radians wide as h falls from 0.044 to 0.027.
                    float a = .70f + (u - .5f) * (.65f - .37f * v), h = .044f - v * .017f;
                    // For h of 0.03 and above this inverts the cap's steep edge, rd = 0.041 +
                    // (0.042 − h) / 6, so the patch hugs the rim. Below 0.03 it curves inward to
                    // 0.0374 at h = 0.027, and both branches give 0.043 at h = 0.03.
                    float rd = h >= .03f ? .043f - (h - .030f) / 6f : .030f + (h - .023f) * 1.857f;
                    rd += .001f + .002f * Mathf.Sin(u * Mathf.PI) * Mathf.Sin(v * Mathf.PI);
                    return p + P(Mathf.Cos(a) * rd, h, Mathf.Sin(a) * rd) * s;
                }, 18, 14);
                // -p.y + 0.004 puts each puddle at height 0.004 regardless of where the mushroom
                // sits.
                HoneyPuddle(b, p + P(.005f, -p.y + .004f, .017f), .037f * s, .024f * s, seed + 3);
            }
            MushroomSlice(b, P(-.043f, .025f, .072f), .6f, -25f);
        }
    }
}
