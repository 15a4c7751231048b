/*
 * Builds procedural art for cooking-station accessories in Unity: flat-colour materials with
 * generated noise textures, and mesh parts added through a Builder's Quad, Tri, Rod, Box and Lathe
 * calls, each keyed by a material name. Mat creates each base material once from the wood_beam
 * prefab's renderer and caches it in Materials. Palette maps part names onto those shared
 * materials. AccessoryPalette copies seven of them into patterned 256-pixel versions, and for the
 * "Cool" id it also adds slate materials through CoolingPalette. The shape methods place parts at
 * fixed coordinates and use keys that match palette entries, including the slate keys that only
 * CoolingPalette adds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jotunn.Managers;
using UnityEngine;

namespace HearthTable
{
    internal static partial class CuisineArt
    {
        internal const float AccessoryScale = 1.25f;
        /// <summary>
        /// Returns Palette's map with wood, darkwood, stone, cloth, clay, glaze and metal replaced
        /// by patterned copies. The shared cached materials are copied first, so other palettes
        /// keep the plain versions. "Cool" picks glaze tier 7 and adds the slate set; any other id
        /// uses tier 0.
        /// </summary>
        private static Dictionary<string, Material> AccessoryPalette(string id)
        {
            var p = Palette(id == "Cool" ? 7 : 0);
            foreach (var key in new[] { "wood", "darkwood", "stone", "cloth", "clay", "glaze", "metal" })
            {
                var m = new Material(p[key]);
                m.name = "HT_A170_" + key + "_" + id;
                var src = (Texture2D)p[key].mainTexture;
                // The sample comes from Mat's noisy 128-pixel texture, so the tint is the base hex
                // colour scaled by that pixel's factor, somewhere between 0.87 and 1.03.
                Color tint = src.GetPixel(30, 30);
                var t = new Texture2D(256, 256, TextureFormat.RGBA32, false);
                t.name = m.name;
                var px = new Color[256 * 256];
                // The seed uses only the key's length, so keys of equal length share a noise
                // sequence. Wood and clay both use 174, and stone, cloth, glaze and metal all use
                // 175.
                var rand = new System.Random(170 + key.Length);
                for (int x = 0; x < 256; x++) for (int y = 0; y < 256; y++)
                {
                    // v is kept for metal, where pixels with v below 0.08 (about 8 percent) get
                    // 0.15 darker pits.
                    float v = (float)rand.NextDouble();
                    // Base brightness lies in 0.91 to 1.05, and the branches below add a pattern
                    // per key. For example, a cloth pixel on a grid line (x or y divisible by 4)
                    // drops to 0.75–0.89, while the others rise to 0.945–1.085.
                    float s = 0.91f + v * 0.14f;
                    if (key == "wood" || key == "darkwood")
                    {
                        float bend = y * 0.19f + Mathf.Sin(x * 0.022f) * 2f + Mathf.Sin(x * 0.063f) * 0.4f;
                        // The sine raised to the 12th power is near zero except close to its
                        // peaks, so the grain shows as thin dark lines up to 0.2 deep rather than
                        // broad stripes.
                        s -= 0.2f * Mathf.Pow(Mathf.Abs(Mathf.Sin(bend)), 12f);
                    }
                    else if (key == "cloth")
                        s += ((x % 4 == 0) || (y % 4 == 0)) ? -0.16f : 0.035f;
                    else if (key == "stone")
                        s += 0.09f * Mathf.Sin(y * 0.065f + x * 0.028f + Mathf.Sin(x * 0.075f) * 2f);
                    else if (key == "clay" || key == "glaze")
                        s += 0.045f * Mathf.Sin(x * 0.6f);
                    else if (key == "metal") s -= v < 0.08f ? 0.15f : 0f;
                    // Unity's SetPixels reads rows bottom to top and left to right, but this index
                    // makes x the row. Anything driven by y (wood bands, stone waves) therefore
                    // runs along the texture's horizontal axis. CoolingPalette uses the same
                    // layout, so the two sets match.
                    px[x * 256 + y] = new Color(tint.r * s, tint.g * s, tint.b * s, 1f);
                }
                // Apply uploads the pixel array to the GPU; without it the SetPixels data would
                // not appear.
                t.SetPixels(px); t.Apply();
                // Bilinear filtering smooths these finer patterns, unlike the point-filtered base
                // textures from Mat, and Repeat lets them tile.
                t.filterMode = FilterMode.Bilinear;
                t.wrapMode = TextureWrapMode.Repeat;
                m.mainTexture = t;
                p[key] = m;
            }
            // Runs after the loop, so the slate materials copy the patterned stone material's
            // settings; their textures are replaced anyway.
            if (id == "Cool") CoolingPalette(p);
            return p;
        }

        /// <summary>
        /// Builds a double-sided cloth funnel of six rings, widening from radius 0.017 at height
        /// 0.29 to about 0.165 at 0.625, each ring split into 32 segments. A rope runs around the
        /// top ring and a seam runs up one side.
        /// </summary>
        private static void AccessoryFilterCloth(Builder b)
        {
            float[] heights = { .29f, .34f, .42f, .52f, .6f, .625f };
            float[] radius = { .017f, .052f, .105f, .149f, .165f, .164f };
            // node(j, i) returns point i of ring j. Point i = 32 lands at angle 2π, the same spot
            // as i = 0, so the last segment closes the ring. Both wobbles are scaled by j/5, so
            // the bottom ring is a clean circle and the top ring wobbles most.
            Func<int, int, Vector3> node = (j, i) =>
            {
                float a = i * Mathf.PI / 16f;
                float perturb = Mathf.Sin(a * 8f + .3f) * .008f * j / 5f;
                return new Vector3(Mathf.Cos(a) * (radius[j] + perturb), heights[j] + Mathf.Sin(a * 3f) * .006f * j / 5f, Mathf.Sin(a) * (radius[j] + perturb));
            };
            for (int j = 0; j < 5; j++) for (int i = 0; i < 32; i++)
            {
                var a = node(j, i); var bv = node(j + 1, i + 1);
                var c = node(j + 1, i); var d = node(j, i + 1);
                // Each quad is emitted in both vertex orders so the thin cloth shows from inside
                // and outside.
                b.Quad("cloth", a, c, bv, d); b.Quad("cloth", d, bv, c, a);
            }
            for (int i = 0; i < 32; i++) b.Rod("rope", node(5, i), node(5, i + 1), .006f, 5);
            // The seam follows point 8 (angle π/2, the +z side) from ring 1 up to ring 5, pushed
            // 0.004 further along +z so it sits on the cloth's surface.
            for (int j = 1; j < 5; j++) b.Rod("rope", node(j, 8) + new Vector3(0f, 0f, .004f), node(j + 1, 8) + new Vector3(0f, 0f, .004f), .0025f, 4);
        }

        /// <summary>
        /// Builds a chamfered eight-sided slab from y 0.46 to 0.58. The top outline is shrunk to 97
        /// percent in x and 96 percent in z, so the sides slope inward.
        /// </summary>
        private static void AccessoryStoneSlab(Builder b)
        {
            var substrate = new[]
            {
                new Vector2(-.605f,-.405f), new Vector2(.605f,-.405f), new Vector2(.635f,-.375f), new Vector2(.635f,.375f),
                new Vector2(.605f,.405f), new Vector2(-.605f,.405f), new Vector2(-.635f,.375f), new Vector2(-.635f,-.375f)
            };
            for (int i = 0; i < 8; i++)
            {
                // The % 8 wraps the last edge back to the first corner, closing the outline.
                var a = substrate[i]; var bp = substrate[(i + 1) % 8];
                Vector3 A = new Vector3(a.x, .46f, a.y), B = new Vector3(bp.x, .46f, bp.y);
                Vector3 C = new Vector3(a.x * .97f, .58f, a.y * .96f), D = new Vector3(bp.x * .97f, .58f, bp.y * .96f);
                b.Quad("stone", A, C, D, B);
                b.Tri("stone", new Vector3(0f, .58f, 0f), D, C);
                // The top and bottom fans list their edge vertices in opposite order, matching
                // their opposite facing.
                b.Tri("stone", new Vector3(0f, .46f, 0f), A, B);
            }
        }

        /// <summary>
        /// Adds extra parts for the "Ferment" and "Strainer" ids; any other id adds nothing.
        /// </summary>
        private static void AccessoryDetails(Builder b, string id)
        {
            if (id == "Ferment")
            {
                for (int i = 0; i < 3; i++) b.Box("darkwood", new Vector3(0f, -.185f, .08f + i * .13f), new Vector3(1.3f, .004f, .007f));
                b.Box("wood", new Vector3(0f, -.1f, .025f), new Vector3(1.22f, .11f, .042f));
                // s takes -1 and then 1, mirroring each metal plate and its rods across x = 0.
                for (int s = -1; s <= 1; s += 2)
                {
                    b.Box("metal", new Vector3(s * .51f, -.22f, .455f), new Vector3(.066f, .078f, .014f));
                    for (int j = 0; j < 2; j++) b.Rod("metal", new Vector3(s * .51f, -.23f + j * .027f, .46f), new Vector3(s * .51f, -.23f + j * .027f, .478f), .013f, 8);
                }
                for (int t = -1; t <= 1; t++)
                {
                    // Places three jars at x -0.4, 0 and 0.4. The middle jar is 1.15 times size
                    // and the outer ones 0.95, and all offsets below are multiplied by scale.
                    float scale = t == 0 ? 1.15f : .95f;
                    var anchor = new Vector3(t * .4f, -.183f, .24f);
                    b.Lathe("darkwood", anchor, new[] { .155f*scale, .158f*scale, .16f*scale }, new[] { .06f*scale, .075f*scale, .088f*scale }, 32);
                    for (int i = 0; i < 16; i++)
                    {
                        float a = i * Mathf.PI / 8f; Vector3 dir = new Vector3(Mathf.Cos(a), 0f, Mathf.Sin(a));
                        // Sixteen short cloth rods at 22.5° steps around the jar mouth form a
                        // fringe. The i % 3 term lifts their outer ends by 0, 0.003 or 0.006 so
                        // the edge looks uneven.
                        b.Rod("cloth", anchor + dir * .115f*scale + Vector3.up * .312f*scale,
                            anchor + dir * .13f*scale + Vector3.up * (.329f + .003f * (i % 3)) * scale, .0035f*scale, 5);
                    }
                    // Three rope bands, 0.007 apart in height, wrap the cloth at radius about
                    // 0.114 to 0.118.
                    for (int j = 0; j < 3; j++)
                        b.Lathe("rope", anchor, new[] { .114f*scale, .118f*scale, .114f*scale },
                            new[] { (.308f+j*.007f)*scale, (.311f+j*.007f)*scale, (.314f+j*.007f)*scale }, 32);
                    // Two rope ends hang from one knot point. Their 0.005 thickness stays the same
                    // on every jar while their positions follow scale.
                    b.Rod("rope", anchor + new Vector3(.025f,.320f,.117f)*scale, anchor + new Vector3(.052f,.240f,.151f)*scale, .005f, 6);
                    b.Rod("rope", anchor + new Vector3(.025f,.320f,.117f)*scale, anchor + new Vector3(-.006f,.255f,.159f)*scale, .005f, 6);
                }
            }
            else if (id == "Strainer")
            {
                for (int s = -1; s <= 1; s += 2)
                {
                    b.Box("metal", new Vector3(s * .25f, .12f, 0f), new Vector3(.076f, .043f, .092f));
                    b.Rod("wood", new Vector3(s * .25f, .43f, -.014f), new Vector3(s * .25f, .078f, -.2f), .022f, 6);
                    b.Rod("metal", new Vector3(s * .25f, .71f, .039f), new Vector3(s * .25f, .71f, .06f), .015f, 8);
                    for (int j = 0; j < 5; j++) b.Rod("rope", new Vector3(s * .16f - .009f + j * .004f, .73f, -.043f), new Vector3(s * .16f - .009f + j * .004f, .79f, .014f), .003f, 5);
                    // The two clay rods share the point (s·0.238, 0.19, -0.015), forming one bent
                    // handle per side.
                    b.Rod("clay", new Vector3(s * .175f, .19f, -.04f), new Vector3(s * .238f, .19f, -.015f), .013f, 8);
                    b.Rod("clay", new Vector3(s * .238f, .19f, -.015f), new Vector3(s * .175f, .19f, .05f), .013f, 8);
                }
                for (int t = -1; t <= 1; t++) b.Box("darkwood", new Vector3(t * .147f, .071f, 0f), new Vector3(.004f, .003f, .44f));
                // Adds a flat ring 0.002 tall with radius about 0.09 at y 0.178.
                b.Lathe("rim", new Vector3(0f, .178f, 0f), new[] { .09f, .093f, .09f }, new[] { 0f, .001f, .002f }, 32);
            }
        }
        /// <summary>
        /// Adds five slate materials under the keys slateA, slateB, slateC, slateEdge and
        /// slateVein. Each is a copy of p["stone"] with its own colour and a seed from 801 to 805,
        /// so p must already hold stone.
        /// </summary>
        private static void CoolingPalette(Dictionary<string, Material> p)
        {
            var ids = new[] { "slateA", "slateB", "slateC", "slateEdge", "slateVein" };
            var cols = new[] { "607D87", "728B91", "536D78", "3E535E", "99ACAD" };
            for (int c = 0; c < 5; c++)
            {
                var mat = new Material(p["stone"]); mat.name = "HT_Cool170_" + ids[c];
                Color tone = C(cols[c]);
                var t = new Texture2D(256, 256, TextureFormat.RGBA32, false); t.name = mat.name;
                var px = new Color[256 * 256]; var rand = new System.Random(801 + c);
                for (int x = 0; x < 256; x++) for (int y = 0; y < 256; y++)
                {
                    // planes mixes tilted bands with slow sine bends. Raised to the 24th power
                    // below, its sine leaves only narrow bright streaks adding up to 0.10.
                    float planes = y * .067f + x * .021f + Mathf.Sin(x * .038f) * 2.1f + Mathf.Sin(y * .018f) * 1.5f;
                    float seam = Mathf.Sin(y * .081f) * Mathf.Sin(x * .096f) * .075f;
                    float grain = Mathf.Pow(Mathf.Abs(Mathf.Sin(planes)), 24f) * .10f;
                    // Brightness combines base 0.89, noise up to 0.14, seam ±0.075 and grain from
                    // 0 to 0.10, so s spans about 0.815 to 1.205.
                    float s = .89f + (float)rand.NextDouble() * .14f + seam + grain;
                    px[x * 256 + y] = new Color(tone.r * s, tone.g * s, tone.b * s, 1f);
                }
                t.SetPixels(px); t.Apply();
                t.filterMode = FilterMode.Bilinear; t.wrapMode = TextureWrapMode.Repeat;
                mat.mainTexture = t;
                p[ids[c]] = mat;
            }
        }

        /// <summary>
        /// Builds a seeded, slightly irregular slate tile from a 12-point chamfered outline, scaled
        /// by width and depth and stacked at four heights. It adds sides, caps and three surface
        /// lines, and the same seed always gives the same shape.
        /// </summary>
        private static void SlateBlock(Builder b, Vector3 center, float width, float depth, float height, int seed, string top)
        {
            var outline = new[] { new Vector2(-.43f,-.5f), new Vector2(.04f,-.5f), new Vector2(.43f,-.5f), new Vector2(.5f,-.42f),
                                  new Vector2(.5f,.05f), new Vector2(.5f,.42f), new Vector2(.41f,.5f), new Vector2(-.05f,.5f),
                                  new Vector2(-.43f,.5f), new Vector2(-.5f,.39f), new Vector2(-.5f,-.08f), new Vector2(-.5f,-.42f) };
            var rand = new System.Random(seed); var nodes = new Vector3[4, 12];
            // Level heights are 0, 0.16, 0.82 and 1 times height. The widths 0.96 at the bottom
            // and 0.94 at the top bevel the edges, and each node is pulled in by a further random
            // 0 to 0.014.
            float[] h = { 0f, .16f, .82f, 1f }; float[] w = { .96f, 1f, 1f, .94f };
            for (int l = 0; l < 4; l++) for (int i = 0; i < 12; i++)
            {
                float taper = (float)rand.NextDouble() * .014f; var v = outline[i];
                // The lower levels get up to ±0.0045 of vertical jitter. The top level (l == 3)
                // gets none, so its cap fan stays flat.
                nodes[l,i] = center + new Vector3(v.x * width * (w[l]-taper), h[l]*height + (l==3 ? 0f : ((float)rand.NextDouble()-.5f)*.009f), v.y * depth * (w[l]-taper));
            }
            for (int l = 0; l < 3; l++) for (int i = 0; i < 12; i++)
            {
                // Band l = 1, the tall middle of the side, uses slateEdge; the narrow bevels above
                // and below it use the tile's own material.
                int j = (i + 1) % 12; b.Quad(l == 1 ? "slateEdge" : top, nodes[l,i], nodes[l+1,i], nodes[l+1,j], nodes[l,j]);
            }
            for (int i = 0; i < 12; i++)
            {
                int j = (i + 1) % 12;
                // Both caps fan from the centre, with edge order reversed between them. The top
                // uses the tile's material and the bottom uses slateEdge.
                b.Tri(top, center + Vector3.up*height, nodes[3,j], nodes[3,i]);
                b.Tri("slateEdge", center, nodes[0,i], nodes[0,j]);
            }
            // Draws three fine lines on the front face at depth × 0.496, the middle one in
            // slateVein. Each line sits higher and runs slightly longer than the one before.
            for (int i = 0; i < 3; i++)
                b.Rod(i == 1 ? "slateVein" : top, center + new Vector3(-width*.38f + i*.025f, height*(.25f+i*.19f), depth*.496f),
                    center + new Vector3(width*(.23f+i*.055f), height*(.27f+i*.19f), depth*.496f), .0024f, 4);
        }

        /// <summary>
        /// Assembles the cooling rack: a four-legged wooden frame with metal feet, slats, side
        /// plates and U-shaped handles, topped by three slate tiles. It also adds a stack of
        /// smaller tiles, a hooped tub holding a slate, and a folded cloth.
        /// </summary>
        private static void CoolingRack(Builder b)
        {
            // a and c each take -1 and 1, placing a leg at each corner (±0.49, ±0.27).
            for (int a = -1; a <= 1; a += 2) for (int c = -1; c <= 1; c += 2)
            {
                b.Box("darkwood", new Vector3(a*.49f, .23f, c*.27f), new Vector3(.135f, .46f, .135f));
                b.Box("metal", new Vector3(a*.49f, .055f, c*.27f), new Vector3(.145f, .052f, .145f));
            }
            // Five slats 0.215 apart, from x -0.43 to 0.43, alternate between wood and darkwood.
            for (int i = 0; i < 5; i++) b.Box(i % 2 == 0 ? "wood" : "darkwood", new Vector3(-.43f+i*.215f, .132f, 0f), new Vector3(.208f, .056f, .64f));
            for (int z = -1; z <= 1; z += 2) b.Box("wood", new Vector3(0f, .416f, z*.31f), new Vector3(1.15f, .105f, .085f));
            for (int x = -1; x <= 1; x += 2)
            {
                b.Box("wood", new Vector3(x*.49f,.416f,0f), new Vector3(.1f,.105f,.61f));
                b.Rod("darkwood", new Vector3(x*.49f,.16f,-.24f), new Vector3(x*.49f,.37f,.24f), .032f, 4);
                b.Box("metal", new Vector3(x*.49f,.42f,.358f), new Vector3(.19f,.1f,.015f));
                for (int z=-1; z<=1; z+=2) b.Rod("metal", new Vector3(x*.49f+z*.058f,.42f,.361f), new Vector3(x*.49f+z*.058f,.42f,.38f), .013f, 8);
                // These three rods form a U-shaped handle outside each end, reaching out to x
                // ±0.68.
                b.Rod("metal", new Vector3(x*.57f,.43f,-.1f), new Vector3(x*.68f,.405f,-.1f), .015f, 8);
                b.Rod("metal", new Vector3(x*.68f,.405f,-.1f), new Vector3(x*.68f,.405f,.1f), .017f, 8);
                b.Rod("metal", new Vector3(x*.68f,.405f,.1f), new Vector3(x*.57f,.43f,.1f), .015f, 8);
            }
            for (int i = 0; i < 3; i++)
                SlateBlock(b, new Vector3(-.422f+i*.422f,.465f,0f), .414f, .81f, .155f, 71+i, new[]{"slateA","slateB","slateC"}[i]);
            // Three smaller tiles stack about 0.055 apart in height and shrink as they go up.
            SlateBlock(b, new Vector3(.25f,.161f,.075f), .39f, .38f, .057f, 88, "slateB");
            SlateBlock(b, new Vector3(.23f,.219f,.063f), .36f, .34f, .054f, 89, "slateA");
            SlateBlock(b, new Vector3(.27f,.274f,.058f), .32f, .3f, .048f, 90, "slateC");
            var pestle = new Vector3(-.29f,.164f,.08f);
            // The profile forms a tub: radius 0.11 at the base, flaring to 0.145 at 0.18–0.19,
            // then turning in to 0.128 and down to a floor of radius 0.1 at 0.025, which gives it
            // an inner wall.
            b.Lathe("darkwood", pestle, new[]{.11f,.145f,.145f,.128f,.1f}, new[]{0f,.18f,.19f,.185f,.025f},20);
            // Twenty wood staves at 18° steps follow the tub's outer slope from radius 0.11 to
            // 0.145.
            for (int i = 0; i < 20; i++)
            {
                float a = i*Mathf.PI/10f;
                b.Rod("wood", pestle + new Vector3(Mathf.Cos(a)*.11f,.015f,Mathf.Sin(a)*.11f), pestle + new Vector3(Mathf.Cos(a)*.145f,.18f,Mathf.Sin(a)*.145f), .006f,5);
            }
            // Adds two metal hoops, the second 0.115 higher and 0.021 wider to follow the flaring
            // side.
            for (int j = 0; j < 2; j++)
                b.Lathe("metal", pestle, new[]{.12f+j*.021f,.122f+j*.021f,.12f+j*.021f}, new[]{.035f+j*.115f,.047f+j*.115f,.059f+j*.115f},24);
            SlateBlock(b, pestle + new Vector3(0f,.065f,0f), .15f, .14f, .065f, 91, "slateC");
            // Fourteen cloth strips, each 0.019 wide, cover x from 0.27 to 0.536. Each has a flat
            // part at y 0.626 from z 0.18 to 0.406, then drops to about y 0.5 at z 0.416.
            for (int i = 0; i < 14; i++)
            {
                float x=.27f+i*.019f; float dip=Mathf.Sin(i*1.9f)*.006f;
                // A strip's right edge uses the same (i+1) term as the next strip's left edge, so
                // neighbouring strips meet without gaps. For example, strip 0 ends at
                // sin(1.9)·0.006 ≈ 0.0057, where strip 1 starts.
                var a=new Vector3(x,.626f+dip,.18f); var bq=new Vector3(x+.019f,.626f+Mathf.Sin((i+1)*1.9f)*.006f,.18f);
                var c=new Vector3(x+.019f,.626f,.406f); var d=new Vector3(x,.626f,.406f);
                b.Quad("cloth",a,d,c,bq); b.Quad("cloth",bq,c,d,a);
                var e=new Vector3(x,.5f+Mathf.Sin(i*.8f)*.006f,.416f+dip); var f=new Vector3(x+.019f,.5f+Mathf.Sin((i+1)*.8f)*.006f,.416f+Mathf.Sin((i+1)*1.9f)*.006f);
                b.Quad("cloth",d,e,f,c); b.Quad("cloth",c,f,e,d);
                // Hangs rope tassels 0.017 long from the lower edge of every other strip.
                if(i%2==0) b.Rod("rope",e,e-Vector3.up*.017f,.0018f,4);
            }
        }
        /// <summary>
        /// Parses a hex string given without the leading #, such as "765237", by adding the #
        /// first.
        /// </summary>
        private static Color C(string s) { ColorUtility.TryParseHtmlString("#" + s, out var c); return c; }

        /// <summary>
        /// Returns the cached material for key if one exists; otherwise it builds the material
        /// once. hex and grain are ignored on later calls with the same key, which is why glaze is
        /// keyed per tier.
        /// </summary>
        private static Material Mat(string key, string hex, bool grain = false)
        {
            if (Materials.TryGetValue(key, out var existing)) return existing;
            var beam = PrefabManager.Instance.GetPrefab("wood_beam");
            var wear = beam.GetComponent<WearNTear>();
            // Takes the first renderer, including inactive children, that is none of WearNTear's
            // three snow renderers and does not use the snow shader. First throws if no renderer
            // qualifies.
            var source = beam.GetComponentsInChildren<MeshRenderer>(true)
                .First(r => r != wear.m_snow && r != wear.m_snowWorn && r != wear.m_snowBroken
                    && r.sharedMaterial.shader.name != "Valheim/Snow Mesh").sharedMaterial;
            var m = new Material(source);
            m.name = "HT_Art_" + key;
            // The generated texture goes into _MainTex, so the copied shader must have that
            // property to show these colours.
            if (!m.HasProperty("_MainTex")) throw new Exception("Audited wood shader lacks albedo property");
            Color c = C(hex);
            var t = new Texture2D(128, 128, TextureFormat.RGBA32, false);
            t.name = "HT_" + key + "_Albedo";
            var px = new Color[128 * 128];
            var rand = new System.Random(734 + key.Length);
            for (int x = 0; x < 128; x++) for (int y = 0; y < 128; y++)
            {
                // Brightness noise lies in 0.87 to 1.03. With grain, up to 0.10 more is taken off
                // in sine bands that waver as x changes.
                float s = 0.87f + (float)rand.NextDouble() * 0.16f;
                if (grain) s -= 0.10f * Mathf.Abs(Mathf.Sin(y * 0.35f + Mathf.Sin(x * 0.085f) * 0.6f));
                px[x * 128 + y] = new Color(c.r * s, c.g * s, c.b * s, 1f);
            }
            t.SetPixels(px); t.Apply();
            // Point filtering keeps each texel crisp at this low resolution.
            t.filterMode = FilterMode.Point; t.wrapMode = TextureWrapMode.Repeat;
            m.mainTexture = t;
            // White _Color lets the texture alone set the colour. Clearing _BumpMap drops the
            // beam's surface detail, and low gloss with zero metallic gives a matte look.
            if (m.HasProperty("_Color")) m.SetColor("_Color", Color.white);
            if (m.HasProperty("_BumpMap")) m.SetTexture("_BumpMap", null);
            if (m.HasProperty("_Glossiness")) m.SetFloat("_Glossiness", .06f);
            if (m.HasProperty("_Metallic")) m.SetFloat("_Metallic", 0f);
            // The material is cached before it is returned, so every palette shares this one
            // instance.
            Materials[key] = m;
            return m;
        }
        /// <summary>
        /// Builds a fresh dictionary on each call, but every value is a shared cached material from
        /// Mat, so a caller must copy a material before changing it, as AccessoryPalette does. tier
        /// indexes TierColors and only affects glaze, which is keyed glaze0, glaze1 and so on.
        /// </summary>
        private static Dictionary<string, Material> Palette(int tier)
        {
            return new Dictionary<string, Material>
            {
                { "wood", Mat("wood", "765237", true) }, { "darkwood", Mat("darkwood", "493325", true) },
                { "clay", Mat("clay", "AF6D46") }, { "rim", Mat("rim", "DEC28B") }, { "rope", Mat("rope", "B19A70") },
                { "cloth", Mat("cloth", "D3C9A3") }, { "metal", Mat("metal", "43474B") }, { "stone", Mat("stone", "61737B") },
                { "glaze", Mat("glaze" + tier, ColorUtility.ToHtmlStringRGB(TierColors[tier])) }, { "meat", Mat("meat", "84432D") },
                { "char", Mat("char", "402820") }, { "orange", Mat("orange", "D98A32") }, { "green", Mat("green", "577739") },
                { "leaf", Mat("leaf", "7F963F") }, { "white", Mat("white", "E6D5A4") }, { "berry", Mat("berry", "933B42") },
                { "blue", Mat("blue", "4E526F") }, { "purple", Mat("purple", "956AAB") }, { "gold", Mat("gold", "D8A139") },
                { "broth", Mat("broth", "A2662F") }, { "pale", Mat("pale", "C8AA68") }
            };
        }
        /// <summary>
        /// Adds a hollow bowl. The 8-point profile runs from the base centre out and up the outer
        /// wall to the lip, then down the inner wall to a floor at 0.2 of height and back to the
        /// centre. A second lathe in "rim" adds a slightly wider band over the top 13 percent. For
        /// radius 0.1 and height 0.05, the outer wall reaches 0.1 at 0.046, the floor sits at 0.01
        /// and the band spans 0.0435 to 0.05.
        /// </summary>
        private static void Bowl(Builder b, Vector3 p, float radius, float height, string material = "clay", int segments = 16)
        {
            b.Lathe(material, p, new[] { 0, radius * .5f, radius * .8f, radius, radius, radius * .91f, radius * .68f, 0 },
                new[] { 0, 0, height * .32f, height * .92f, height, height * .88f, height * .2f, height * .2f }, segments);
            b.Lathe("rim", p, new[] { radius * .99f, radius * 1.035f, radius * 1.035f, radius * .96f }, new[] { height * .87f, height * .89f, height, height }, segments);
        }
    }
}
