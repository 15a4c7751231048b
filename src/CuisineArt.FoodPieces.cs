/*
 * Builds small food shapes into a Builder, each placed by a position, size and yaw that the caller
 * supplies. Cut extrudes one of four irregular outlines into a slab with bulging side bands, a top
 * fan and a bottom fan, and adds fibre rods when Flesh accepts either material; a piece with one
 * material that Flesh accepts gets bevelled corners and smooth normals. Grains scatters grains on
 * a sunflower spiral. The other helpers are thin wrappers that turn a yaw angle into a rotation or
 * fix a proportion.
 */
using System;
using UnityEngine;

namespace HearthTable
{
    internal static partial class CuisineArt
    {
        private static Vector3 P(float x, float y, float z) { return new Vector3(x, y, z); }
        /// <summary>
        /// Vessel always sits at the origin. Its liquid disc is 90% of the bowl radius and sits
        /// 0.014 below the rim height.
        /// </summary>
        private static void Vessel(Builder b, float radius, float height, string liquid, string vessel, int sides = 28)
        {
            Bowl(b, Vector3.zero, radius, height, vessel, sides);
            // A thin disc is the liquid surface.
            Disc(b, liquid, P(0, height - .014f, 0), radius * .9f, .01f);
        }
        private static void Cut(Builder b, string skin, string face, Vector3 p, Vector3 size, float angle, int outline)
        {
            // Deliberately asymmetric outlines.
            Vector2[][] looks = { new[]{new Vector2(-.49f,-.31f),new Vector2(-.24f,-.49f),new Vector2(.38f,-.41f),new Vector2(.50f,-.12f),new Vector2(.39f,.42f),new Vector2(-.31f,.47f),new Vector2(-.48f,.18f)}, new[]{new Vector2(-.50f,-.26f),new Vector2(-.16f,-.43f),new Vector2(.45f,-.31f),new Vector2(.37f,.02f),new Vector2(.50f,.29f),new Vector2(-.12f,.43f),new Vector2(-.39f,.15f)}, new[]{new Vector2(-.49f,-.41f),new Vector2(.47f,-.27f),new Vector2(.21f,.09f),new Vector2(-.31f,.49f),new Vector2(-.46f,.21f)}, new[]{new Vector2(-.48f,-.28f),new Vector2(-.25f,-.46f),new Vector2(.04f,-.35f),new Vector2(.31f,-.48f),new Vector2(.49f,-.20f),new Vector2(.38f,.21f),new Vector2(.06f,.41f),new Vector2(-.20f,.31f),new Vector2(-.43f,.47f)} };
            // The outline number wraps every four, so outline 5 gives the same shape as outline 1.
            Vector2[] look = looks[outline % 4];
            Quaternion rot = Quaternion.Euler(0, angle, 0);
            // Cooked is true only when skin and face are the same material and Flesh(skin) returns
            // true; two different materials always take the flat-shaded path.
            bool cooked = skin == face && Flesh(skin);
            Vector2[] profile;
            if (cooked)
            {
                // Cooked pieces get softened corners: each outline point becomes three.
                profile = new Vector2[look.Length * 3];
                for (int j = 0; j < look.Length; j++)
                {
                    // A 7-point outline becomes 21 points: one 22% of the way toward the previous
                    // corner, the corner pulled in to 98%, and one 22% toward the next, which
                    // bevels every corner.
                    profile[j * 3] = Vector2.Lerp(look[j], look[(j + look.Length - 1) % look.Length], .22f);
                    profile[j * 3 + 1] = look[j] * .98f;
                    profile[j * 3 + 2] = Vector2.Lerp(look[j], look[(j + 1) % look.Length], .22f);
                }
                look = profile;
            }

            // Scales a unit outline point by s, stretches it by size, yaws it by angle, then
            // offsets it by p.
            Func<Vector2, float, float, Vector3> at = (xz, y, s) => p + rot * Vector3.Scale(P(xz.x * s, y, xz.y * s), size);
            // The three side bands run between heights -0.45, -0.28, 0.25 and 0.43, with the
            // outline scaled by 0.76, 1, 0.97 and 0.80 at those heights, so the sides bulge and
            // taper toward both faces.
            float[] y0 = { -.45f, -.28f, .25f, .43f }, s0 = { .76f, 1f, .97f, .80f };
            for (int k = 0; k < 3; k++) for (int j = 0; j < look.Length; j++)
                {
                    Vector2 a = look[j], c = look[(j + 1) % look.Length];
                    if (cooked)
                    {
                        // Each corner's normal points outward through that corner, tilted slightly
                        // up, so adjacent quads share it and shade smoothly.
                        Vector3 dir0 = rot * P(a.x, .1f, a.y).normalized, dir1 = rot * P(c.x, .1f, c.y).normalized;
                        b.SurfaceQuad(skin, at(a, y0[k], s0[k]), at(a, y0[k + 1], s0[k + 1]), at(c, y0[k + 1], s0[k + 1]), at(c, y0[k], s0[k]), dir0, dir0, dir1, dir1);
                    }
                    else b.Quad(skin, at(a, y0[k], s0[k]), at(a, y0[k + 1], s0[k + 1]), at(c, y0[k + 1], s0[k + 1]), at(c, y0[k], s0[k]));
                }
            // The top rim at 0.43 meets a centre point at 0.45, or at 0.56 for cooked pieces so
            // the top domes. The bottom fan lists its rim points in the opposite order so that it
            // faces the other way.
            for (int k = 0; k < look.Length; k++) b.Tri(face, p + Vector3.up * size.y * (cooked ? .56f : .45f), at(look[(k + 1) % look.Length], .43f, .8f), at(look[k], .43f, .8f));
            for (int k = 0; k < look.Length; k++) b.Tri(skin, p - Vector3.up * size.y * .45f, at(look[k], -.45f, .76f), at(look[(k + 1) % look.Length], -.45f, .76f));

            if (Flesh(skin) || Flesh(face))
                // Fine fibres across the top of flesh pieces.
                for (int j = 0; j < 4; j++)
                {
                    Vector3 st = p + rot * Vector3.Scale(P((j-1.5f)*.12f, .456f, -.14f), size), en = p + rot * Vector3.Scale(P((j-1.5f)*.11f+.035f, .454f, .17f), size);
                    b.Rod("fiber", st, en, Mathf.Min(size.x,size.z)*.009f, 5);
                }
        }
        private static void Ribbon(Builder b, string m, Vector3 p, float length, float width, float turn, float bend, float lift)
        {
            FoodRibbon(b, m, p, Quaternion.Euler(0, turn, 0), length, width, bend, lift);
        }
        private static void Berry(Builder b, string m, Vector3 p, float size) { b.Ellipsoid(m, p, P(size, size * .86f, size * .94f), 14, 9); }
        private static void MushroomSlice(Builder b, Vector3 p, float size, float turn, bool magic = false)
        {
            DetailedMushroom(b, p, Quaternion.Euler(0, turn, 0), size, magic);
        }

        private static void Grains(Builder b, Vector3 p, int count, float radius, float seed)
        {
            for (int j = 0; j < count; j++)
            {
                // 2.399 radians is the golden angle, and the square-root radius spreads grains
                // evenly by area. For count 10, grain 0 sits at 0.22 of the radius and grain 9 at
                // 0.97.
                float a = j * 2.399f + seed, r = radius * Mathf.Sqrt((j + .5f) / count);
                // Heights step through three tiny offsets and scales cycle 0.52, 0.62, 0.72, 0.82,
                // while j * 137 + seed gives each grain its own seed.
                DetailedGrain(b, p + P(Mathf.Cos(a) * r, (j % 3) * .0005f, Mathf.Sin(a) * r), j * 137 + seed, .52f + j % 4 * .1f);
            }
        }
    }
}
