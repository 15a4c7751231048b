/*
 * Builds the meshes for three bespoke dishes through a Builder and paints per-key food materials
 * procedurally. FoodSurface turns a string key into a material. It copies the Standard material
 * used by the Bread prefab, starts from a palette colour or a fixed override, and fills a 64 or
 * 128 texel texture from three Perlin layers. It caches the result in FoodSurfaces under the key
 * plus the source material's name. Flesh, Baked and Wet group keys; the texture branch, texture
 * size, glossiness and surface marks all depend on them. HandCut and AddSurfaceMarks shape cut
 * pieces, and CustardTart, RichHotpot and EmberRoast lay out whole dishes from fixed offsets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;
using Jotunn.Managers;

namespace HearthTable
{
    /// <summary>Handmade art for bespoke food/tableware.</summary>
    internal static partial class CuisineArt
    {
        private static void RichHotpot(Builder b)
        {
            // The bowl comes first; every later piece uses fixed offsets, so the dish only looks
            // right if Vessel keeps its current proportions.
            Vessel(b, .177f, .079f, "stewGold", "stoneBowl134", 36);
            for (int i = 0;i < 10;++i) {
                // Angles run from 1.35 to 1.35 + 9 × .19 = 3.06 rad, so the ten cream cuts cover a
                // partial arc of radius .108 rather than a full ring. Each is turned by -a
                // degrees; i = 0 gives x ≈ .024, z ≈ .105 and a turn of about -77°.
                float a = 1.35f + i * .19f;
                Cut(b, "cream", "cream", P(Mathf.Cos(a) * .108f, .088f, Mathf.Sin(a) * .108f), P(.075f, .025f, .089f), -a * Mathf.Rad2Deg, 2);
            }
            // i % 3 steps x by .012 across three columns, while i / 3 raises y by .004 and moves z
            // by .02 over four rows. The angle fans from -22 in steps of 3.
            for (int i = 0;i < 12;++i) Ribbon(b, "carrotSkin134", P(.056f + (i % 3) * .012f, .09f + (i / 3) * .004f, -.081f + (i / 3) * .02f), .105f, .014f, -22 + i * 3, .007f, .003f);
            for (int i = 0;i < 8;++i) MushroomSlice(b, P(-.1f + (i % 2) * .022f, .093f + i * .004f, -.084f + i * .023f), .62f, i * 39, false);
            WholeMushroom(b, P(.083f, .068f, .061f), .86f, "cap_roast");
            // Each of the 14 steps places a "cut" ribbon and a matching "fiber" ribbon with the
            // same angle i*2.4 rad and turn i*47. The fiber sits .017 higher (.116 versus .099).
            // The spread e cycles .018, .036, .054, .072 with i % 4.
            for (int i = 0;i < 14;++i) { float a = i * 2.4f, e = .018f + (i % 4) * .018f; Ribbon(b, "cut", P(Mathf.Cos(a) * e, .099f + (i % 3) * .011f, Mathf.Sin(a) * e), .119f, .03f, i * 47, .021f, .015f); Ribbon(b, "fiber", P(Mathf.Cos(a) * e, .116f + (i % 3) * .011f, Mathf.Sin(a) * e), .054f, .0017f, i * 47, .01f, .003f); }
        }

        /// <summary>
        /// Exact, case-sensitive matches. The same five keys get the fibre texture, 128-texel size,
        /// .12 gloss, the highest roughness and seven surface marks.
        /// </summary>
        private static bool Flesh(string key) { return key == "meat" || key == "roast" || key == "cut" || key == "darkcut" || key == "rollMeat"; }
        private static bool Baked(string key) { return key == "crust" || key == "doughSoft"; }
        /// <summary>
        /// The "stew" prefix matches any stew key, such as "stewGold". In FoodSurface the Wet
        /// branch is reached only after every earlier key test has failed.
        /// </summary>
        private static bool Wet(string key)
        {
            return key == "broth" || key == "sauce" || key == "glazeHoney" || key.StartsWith("stew") || key == "mushroomSoup" || key == "porridge";
        }
        /// <summary>
        /// The first matching test wins, so a key that is both flesh and something else gets .09.
        /// Anything unlisted gets .022.
        /// </summary>
        private static float OrganicRoughness(string key)
        {
            if (Flesh(key)) return .09f;
            if (Baked(key)) return .045f;
            if (key.StartsWith("cap_")) return .065f;
            if (key == "berry" || key == "blue" || key == "purple") return .020f;
            if (key == "green" || key == "leaf") return .055f;
            return .022f;
        }
        /// <summary>
        /// Greens get by far the strongest value (.42). Flesh and the default share .14, and baked
        /// goods and caps share .12.
        /// </summary>
        private static float Faceting(string key)
        {
            if (Flesh(key)) return .14f;
            if (Baked(key) || key.StartsWith("cap_")) return .12f;
            if (key == "green" || key == "leaf") return .42f;
            return .14f;
        }

        /// <summary>
        /// Keys ending in the three suffixes leave at once to their own builders, before palette
        /// lookup or caching. Every other key produces one material per key and source-material
        /// pair and reuses it afterwards.
        /// </summary>
        private static Material FoodSurface(string key, Dictionary<string,Material> palette)
        {
            if (key.EndsWith("198")) return RawSurface(key, palette);
            if (key.EndsWith("195")) return PhotoSurface(key, palette);
            if (key.EndsWith("154")) return ClearHoney(key, palette);
            // "cap_roast" looks up "roast", "glazeHoney" looks up "gold", and other keys look
            // themselves up.
            string baseKey = key.StartsWith("cap_") ? key.Substring(4) : key == "glazeHoney" ? "gold" : key;
            // An unknown base key falls back to "cream", so the palette must contain "cream" or
            // the indexer throws.
            if (!palette.TryGetValue(baseKey, out Material source)) source = palette["cream"];
            // The source name is part of the cache key, so "cap_purple" resolved through the cream
            // fallback is cached separately from one resolved through "purple".
            string cacheKey = key + "_" + source.name;
            if (FoodSurfaces.TryGetValue(cacheKey, out Material cached)) return cached;

            // Takes the first Standard-shader material under the Bread prefab's "attach" child,
            // including inactive renderers. Find yields null and First throws if that structure is
            // absent, so the prefab must already be available.
            Material template = PrefabManager.Instance.GetPrefab("Bread").transform.Find("attach")
                .GetComponentsInChildren<MeshRenderer>(true).Select(x => x.sharedMaterial)
                .First(x => x.shader.name == "Standard");
            Material material = new Material(template); material.name = "HT_Food131_" + cacheKey;
            // The cast needs the palette material's main texture to be a Texture2D, and Unity's
            // GetPixels32 needs it to be readable.
            Texture2D sourceTexture = (Texture2D)source.mainTexture; Color color = Color.black;
            // Averages every source texel as a Color and forces the alpha to 1. This mean is the
            // base tint for any key without an override below.
            Color32[] sourcePixels = sourceTexture.GetPixels32(); foreach (Color32 p in sourcePixels) color += p; color /= sourcePixels.Length; color.a = 1f;
            // Each override replaces the average with a fixed colour. The keys are distinct, so at
            // most one applies, but the source material still decides the cache key.
            if (key == "fiber") color = C("B78154");
            if (key == "scorch") color = C("3A251C");
            if (key == "split") color = C("DBC295");
            if (key == "gill") color = C("786047");
            if (key == "rim") color = C("B3956B");
            if (key == "clay") color = C("835D42");
            if (key == "bloodCrust") color = C("39211D");
            if (key == "bloodGrain") color = C("614333");
            if (key == "mushroomCream") color = C("A49AB2");
            if (key == "cap_saute") color = C("AD8150");
            if (key == "onionFlesh") color = C("D3A85B");
            if (key == "onionLine") color = C("946638");
            if (key == "stoneBowl134") color = C("596665");
            if (key == "grain134") color = C("CAB590");
            if (key == "grainCrease134") color = C("877052");
            if (key == "mushroomCut134") color = C("CFBB98");
            if (key == "creamSoup134") color = C("B3A695");
            if (key == "oatBase134") color = C("A59578");
            if (key == "lingonSkin134") color = C("983D32");
            if (key == "carrotSkin134") color = C("CE7227");
            if (key == "carrotCut134") color = C("EBAD50");
            if (key == "carrotLine134") color = C("955025");
            if (key == "berryReduction134") color = C("563F43");
            if (key == "fernCooked134") color = C("65733B");
            if (key == "fernRidge134") color = C("9A9453");
            if (key == "magePorridge134") color = C("ADA0AE");
            if (key == "breakfast134") color = C("C2B395");
            if (key == "carrotGlaze134") color = C("C67D2C");
            if (key == "onionConfit134") color = C("946231");
            if (key == "onionGlaze134") color = C("B48648");
            if (key == "sausageSkin134") color = C("75452E");
            if (key == "pancake141") color = C("BE9454");
            if (key == "pastry141") color = C("C99853");
            if (key == "crepe141") color = C("D2B77F");
            if (key == "gratinCream141") color = C("D8C59A");
            if (key == "gratinTop141") color = C("D9B46A");
            if (key == "jelly141") color = C("AC3545");
            if (key == "tartShell151") color = C("B87532");
            if (key == "tartRim151") color = C("995021");
            if (key == "tartCustard151") color = C("EAC86A");
            if (key == "tartToast151") color = C("B67A2B");
            if (key == "honey152") color = C("C88319");
            if (key == "honeyLight152") color = C("EDBB54");
            if (key == "ice152") color = C("A19BC5");
            if (key == "iceRidge152") color = C("E4DBE8");
            if (key == "onionGreen152") color = C("749A5C");
            if (key == "onionWhite152") color = C("E2DDBB");
            if (key == "carrotHoney153") color = C("D39432");
            if (key == "mushroomHoney153") color = C("BB882D");
            if (key == "honeyShine153") color = C("EBC582");
            // 128 texels for the four numbered suffixes and for flesh and baked keys, 64 for
            // everything else.
            int size = key.EndsWith("153") || key.EndsWith("152") || key.EndsWith("151") || Flesh(key) || Baked(key) || key.EndsWith("141") ? 128 : 64;
            Texture2D tex = new Texture2D(size, size, TextureFormat.RGBA32, false); tex.name = material.name + "_Albedo";
            Color[] pixels = new Color[size * size]; int seed = 0;
            // A 31-multiplier string hash. Int overflow wraps, and & 1023 keeps 0..1023 even when
            // negative. For "cut": 99 → 3186 → 98882, then & 1023 = 578.
            foreach (char c in key) seed = seed * 31 + c; seed &= 1023;
            for (int y = 0; y < size; ++y) for (int x = 0; x < size; ++x) {
                // u and v always span 0..64, so a 128 texture samples the same noise field as a 64
                // one at twice the resolution.
                float u = x * 64f / size, v = y * 64f / size;
                // Grain is fine noise, mottle is coarse and shine is finest. The seed shifts all
                // three, so different keys get different patterns with the same code.
                float grain = Mathf.PerlinNoise(u * .17f + seed, v * .16f + 9f);
                float mottle = Mathf.PerlinNoise(u * .059f + seed, v * .067f + 37f);
                float shine = Mathf.PerlinNoise(u * .73f + 1f, v * .67f + seed);
                // The default shade ranges from .77 to 1.13 of the colour. Most branches below
                // overwrite it; only the flesh branch builds on it.
                Color px = color * (.77f + .36f * grain);
                // Branch order matters: the first test that matches decides. Flesh is checked
                // first, "cap_saute" reaches the cap_ branch, and stew keys end up in Wet.
                if (Flesh(key)) {
                    // The fibre is near 1 on the crests of wavy stripes. The seam ramps from
                    // mottle .52 to about .81 (.52 + 1/3.4) and darkens by up to 74%.
                    float fibre = Mathf.Abs(Mathf.Sin(u * .88f + Mathf.Sin(v * .27f) * 1.3f));
                    float seam = Mathf.Clamp01((mottle - .52f) * 3.4f);
                    px = Color.Lerp(px, color * .39f, seam * .74f);
                    if (fibre > .94f && grain > .38f) px = Color.Lerp(px, C("C29066"), .36f);
                    // Only the two cut keys get this highlight; meat, roast and rollMeat stay
                    // matte.
                    if ((key == "cut" || key == "darkcut") && shine > .62f) px = Color.Lerp(px, C("D6BB8E"), .40f);
                } else if (key.EndsWith("153")) {
                    // hand food must expose volume: its own mounded glaze and shadow, never a splash lid.
                    px = color * (.91f + mottle * .19f);
                    if (shine < .27f) px *= .94f;
                    if (grain > .61f) px = Color.Lerp(px, C("D9A94C"), .24f);
                } else if (key == "honey152" || key == "honeyLight152") {
                    px = color * (.94f + mottle * .10f);
                } else if (key == "ice152" || key == "iceRidge152") {
                    px = color * (.90f + mottle * .19f);
                    if (shine > .65f) px = Color.Lerp(px, C("E3DBEA"), .25f);
                    if (shine < .32f) px *= .88f;
                } else if (key.StartsWith("tart")) {
                    px = color * (.88f + mottle * .22f);
                    if (key == "tartShell151" || key == "tartRim151") {
                        // Darkening ramps in between grain .49 and about .76 (.49 + 1/3.7), and
                        // blends at most 64% toward the darker colour.
                        px = Color.Lerp(px, C("693416"), Mathf.Clamp01((grain - .49f) * 3.7f) * .64f);
                        if (shine > .66f) px = Color.Lerp(px, C("DBA65F"), .28f);
                        if (shine < .29f) px *= .78f;
                    } else if (key == "tartCustard151") {
                        // The custard lightens fully once grain passes .95, ramping from .45.
                        px = Color.Lerp(px, C("F3DFA0"), Mathf.Clamp01((grain - .45f) * 2f));
                        if (shine < .26f) px *= .90f;
                    }
                } else if (key == "jelly141") {
                    px = color * (.89f + mottle * .20f);
                    if (shine > .72f) px = Color.Lerp(px, C("D96360"), .14f);
                } else if (key == "pancake141" || key == "crepe141" || key == "pastry141" || key == "gratinTop141") {
                    // Browning ramps from grain .48 to about .70 (.48 + 1/4.5) and reaches at most
                    // 75%. Gratin top then gets a light overlay where mottle exceeds .54.
                    float brown = Mathf.Clamp01((grain - .48f) * 4.5f);
                    px = Color.Lerp(color * (.91f + mottle * .21f), C("87532D"), brown * .75f);
                    if (shine < .28f) px *= .81f;
                    if (key == "gratinTop141") px = Color.Lerp(px, C("EEE0AA"), Mathf.Clamp01((mottle - .54f) * 3f));
                } else if (key == "sausageSkin134") {
                    px = color * (.66f + mottle * .57f);
                    if (shine < .30f) px *= .57f;
                    // Thin dark bands occur where a wavy sine along v nears ±1.
                    if (Mathf.Abs(Mathf.Sin(v * .71f + Mathf.Sin(u * .11f) * 1.8f)) > .95f) px *= .79f;
                    if (shine > .69f) px = Color.Lerp(px, C("C08B59"), .28f);
                } else if (key == "mushroomCut134") {
                    // The gill stripes run mainly along u and are darkened where the wave exceeds
                    // .88.
                    float gill = Mathf.Abs(Mathf.Sin(u * .67f + Mathf.Sin(v * .16f) * 1.4f));
                    px = color * (.81f + mottle * .29f);
                    if (gill > .88f) px *= .83f;
                    if (shine > .68f) px = Color.Lerp(px, C("896E4B"), .37f);
                } else if (key == "creamSoup134" || key == "oatBase134" || key == "magePorridge134" || key == "breakfast134") {
                    // These bases vary only .96 to 1.04, which keeps them smooth.
                    px = color * (.96f + mottle * .08f);
                    if (shine < .25f) px *= .94f;
                    if (shine > .70f) px = Color.Lerp(px, C("D9CBAF"), .17f);
                } else if (key == "carrotSkin134") {
                    px = color * (.82f + mottle * .35f);
                    // The skin lines are darkened only where a stripe crest and grain above .48
                    // coincide.
                    if (Mathf.Abs(Mathf.Sin(u * .81f + Mathf.Sin(v * .21f))) > .94f && grain > .48f) px *= .82f;
                } else if (key == "bloodCrust" || key == "bloodGrain") {
                    // use the crust/grain structure but keep the tray washable and non-bloody.
                    px = color * (.67f + mottle * .67f); if (shine > .63f) px = Color.Lerp(px, C("A3855B"), key == "bloodGrain" ? .55f : .19f);
                    if (shine < .30f) px *= .56f;
                } else if (key == "doughSoft") {
                    px = color * (.95f + mottle * .13f); if (shine < .22f) px *= .91f;
                    if (grain > .68f) px = Color.Lerp(px, C("E7D6AC"), .14f);
                } else if (key == "crust") {
                    // Toast ramps from mottle .38 to about .84 (.38 + 1/2.2) and blends from 1.08×
                    // down to .70× the base colour.
                    float toast = Mathf.Clamp01((mottle - .38f) * 2.2f);
                    px = Color.Lerp(color * 1.08f, color * .70f, toast);
                    if (shine < .24f) px *= .82f;
                    if (grain > .70f) px = Color.Lerp(px, C("E7D6AC"), .23f);
                } else if (key.StartsWith("cap_")) {
                    px = color * (.67f + mottle * .67f); if (shine > .69f) px = Color.Lerp(px, C("D7BE8D"), .55f);
                } else if (key == "green" || key == "leaf") {
                    // Veins lighten where the diagonal sine passes near zero (below .13).
                    float vein = Mathf.Abs(Mathf.Sin(u * .43f + v * .2f)); px = color * (.64f + mottle * .60f); if (vein < .13f) px *= 1.22f;
                } else if (Wet(key)) {
                    px = color * (.88f + mottle * .22f); if (shine > .71f) px = Color.Lerp(px, C("DFB777"), .23f);
                } else {
                    // Everything else is unlisted; wood, darkwood and rim get ring bands, clay
                    // gets a mottle-and-shine mix, and the rest a milder one.
                    if (key == "wood" || key == "darkwood" || key == "rim") {
                        float rings = Mathf.Abs(Mathf.Sin(u * .52f + Mathf.Sin(v * .1f) * .5f));
                        px = color * (.76f + grain * .32f - rings * .08f);
                    } else if (key == "clay") px = color * (.76f + .36f * mottle + (shine - .5f) * .12f);
                    else px = color * (.80f + mottle * .33f + (shine - .5f) * .10f);
                }
                // Flesh gets a second noise layer on raw pixel coordinates, scaling by .97 to
                // 1.03.
                if (Flesh(key)) px *= .97f + Mathf.PerlinNoise(x * .44f + seed, y * .41f) * .06f;
                // The alpha is reset after scaling. The index is row-major, matching the order
                // SetPixels expects.
                px.a = 1f; pixels[y * size + x] = px;
            }
            // Point filtering keeps texels hard-edged, and Apply uploads the pixels before the
            // texture is assigned.
            tex.SetPixels(pixels); tex.Apply(); tex.filterMode = FilterMode.Point; tex.wrapMode = TextureWrapMode.Repeat;
            material.mainTexture = tex; material.mainTextureScale = Vector2.one; material.mainTextureOffset = Vector2.zero;
            // Glossiness is picked by the first match: suffix 153 → .43, honey152 pair → .36,
            // jelly → .42, Wet → .28, berry or blue → .22, Flesh → .12, otherwise .025.
            // "glazeHoney" therefore gets .28.
            material.SetColor("_Color", Color.white); material.SetFloat("_Metallic", 0f); material.SetFloat("_Glossiness", key.EndsWith("153") ? .43f : key == "honey152" || key == "honeyLight152" ? .36f : key=="jelly141"?.42f:Wet(key)?.28f:key=="berry"||key=="blue"?.22f:Flesh(key)?.12f:.025f);
            // Clears the normal and gloss maps inherited from the template, so only the painted
            // albedo and scalar settings show.
            material.SetTexture("_BumpMap", null); material.SetTexture("_MetallicGlossMap", null);
            // Caches the material; later calls with the same key and source return this instance
            // without repainting.
            FoodSurfaces[cacheKey] = material; return material;
        }

        /// <summary>
        /// Makes a box of six sides, each 3×3 quads from a 4×4 lattice produced by the local P. i +
        /// du and j + dv are clamped to 0..3, so jitter never moves points past the lattice ends.
        /// The height is lerped from center.y + .0175 toward b.Y(j) by hand^1.9; hand .5 gives
        /// .268, so middling values stay near the low level.
        /// </summary>
        private static void HandCut(Builder b, string material, Vector3 center, Vector3 size, int seed)
        {
            // Low physical bend, not an isosphere: a knife stops where its
            // edge hits the board, leaving a ragged flat have and distinct
            // hand-cut sides. Organic noise is clamped below one voxel.
            Vector3 P(int i, int j)
            {
                // i/2 - .5 covers -.5, 0, .5 and 1 for i = 0..3 before b.Tx and b.Ty are applied.
                float u = b.Tx(i / 2f - .5f), v = b.Ty(j / 2f - .5f), max = .018f;
                float du = Mathf.Sin(i * 1.37f + v * 8.6f + seed * .011f) * .007f
                    + Mathf.Sin(i * 4.1f + j * 1.7f + seed) * .004f;
                float dv = Mathf.Cos(j * 1.83f + u * 7.2f + seed * .017f) * .007f
                    + Mathf.Sin(j * 3.6f + i * 2.3f + seed * 3f) * .004f;
                // a fractal residue: sine octaves read as a lathe polygon's
                // isospheric tiling rather than uneven bread skin
                for (int w = 9;w <= 28;w += 7) {
                    // Three octaves (w = 9, 16, 23) each add Perlin jitter divided by w, so higher
                    // octaves contribute less. The total is then clamped to ±.018.
                    float p = seed * .0007f + w * 1.234f, s = 5.3f + w * .043f, q = 4.1f + w * .037f;
                    du += (Mathf.PerlinNoise(v * s + p, s) - .5f) * 0.052f / w;
                    dv += (Mathf.PerlinNoise(u * q, p + w * .19f) - .5f) * 0.050f / w;
                }
                du = Mathf.Clamp(du, -max, max); dv = Mathf.Clamp(dv, -max, max);
                // Target grows with distance from the origin, reaching 1 at radius .18. Dimples
                // and bites add to it, and strokes divides it.
                float target = (u * u + v * v) / (.18f * .18f);
                float strokes = 1f;
                // intermittent diagonal cut strokes, not a continuous circular bevel
                if (seed % 2 == 0) strokes += (1f - Mathf.Clamp01(((u + v) * .707f + .5f) * 1.8f)) * .30f;
                else strokes += (1f - Mathf.Clamp01(((v - u) * .707f + .5f) * 1.8f)) * .26f;
                strokes += (1f - Mathf.Clamp01((v + .5f) * 1.9f)) * .09f;
                for (int k = 0;k < 5;++k) {
                    // Five dimples step by 2.399 rad at distances .055 to .167, each adding at
                    // most .38, .335, .29, .245, .2. A negative seed gives a negative angle, which
                    // cos and sin accept.
                    float a = (seed * .13f + k * 2.399f) % (Mathf.PI * 2f), dist = .055f + k * .028f;
                    float du_ = (u - Mathf.Cos(a) * dist) / (.026f + k * .006f), dv_ = (v - Mathf.Sin(a) * dist) / (.031f + k * .012f);
                    target += (1f - Mathf.Clamp01(du_ * du_ + dv_ * dv_)) * (.38f - k * .045f);
                }
                // deeper corner and lateral knife strokes. Without this the box's ten
                // users in voxel space sit too close to its mathematical form.
                target += (1f - Mathf.Clamp01(((u + .5f) * (u + .5f) + (v - .5f) * (v - .5f)) / (.09f * .09f))) * .34f;
                target += (1f - Mathf.Clamp01(((u - .5f) * (u - .5f) + (v + .5f) * (v + .5f)) / (.10f * .10f))) * .29f;
                target += (1f - Mathf.Clamp01(((Mathf.Abs(u) - .28f) * (Mathf.Abs(u) - .28f) / (.06f*.06f)) + v*v / (.05f*.05f))) * .13f;
                float hand = Mathf.Clamp01(target / strokes);
                // several randomly-walking strokes, not one radial patch plus four tiny walls.
                if (seed > 0) {
                    float ph = seed * .043f, ca = Mathf.Cos(ph), sa = Mathf.Sin(ph), best = float.MaxValue;
                    for (int k = 0;k < 4;k++) {
                        float par = k * 2.399f + ph, sx = .34f + k * .055f, sy = .028f + k * .008f, amp = .22f - k * .025f;
                        float pu = u - ((k % 2 == 0 ? -.22f : .19f) + .13f*Mathf.Sin(par) + .05f*Mathf.Sin(par*3.1f));
                        float pv = v - ((k % 2 == 0 ? -.18f : .16f) + .21f*Mathf.Cos(par*.83f) + .04f*Mathf.Cos(par*2.7f));
                        float xx = pu/sx*ca + pv/sy*sa, yy = -pu/sx*sa + pv/sy*ca;
                        best = Mathf.Min(best, (xx*xx+yy*yy)/(amp*amp));
                    }
                    hand = Mathf.Clamp01(hand * Mathf.Clamp01(best));
                }
                // Adds high-frequency bites of up to ±.012 before the final clamp.
                float edgeBites = (Mathf.Sin(u * 47f + seed) + Mathf.Sin(v * 39f + seed * 2f)) * .006f;
                hand = Mathf.Clamp01(hand + edgeBites);
                const float bentResponse = 1.9f;
                return new Vector3(b.X(Mathf.Clamp(i + du, 0, 3)), Mathf.Lerp(center.y + .0175f, b.Y(j), Mathf.Pow(hand, bentResponse)), b.Z(Mathf.Clamp(j + dv, 0, 3)));
            }
            for (int side = 0;side < 6;++side) {
                // Each side turns the top lattice onto one face of the box, in the box's proportions.
                Quaternion turn = side switch { 1 => Quaternion.Euler(180, 0, 0), 2 => Quaternion.Euler(0, 0, 90), 3 => Quaternion.Euler(0, 0, -90), 4 => Quaternion.Euler(90, 0, 0), 5 => Quaternion.Euler(-90, 0, 0), _ => Quaternion.identity };
                // Offsets are divided by size, rotated, and scaled back, so the turned lattice
                // keeps the box's proportions. Every size component must be non-zero.
                Func<int,int,Vector3> P2 = (i, j) => { Vector3 q = P(i, j) - center; return center + Vector3.Scale(turn * new Vector3(q.x / size.x, q.y / size.y, q.z / size.z), size); };
                // 54 quads in all, each wound (i,j), (i+1,j), (i+1,j+1), (i,j+1).
                for (int i = 0;i < 3;++i) for (int j = 0;j < 3;++j) b.Quad(material, P2(i,j), P2(i+1,j), P2(i+1,j+1), P2(i,j+1));
            }
        }

        // Organic matter needs non-straight marks, not more primitives.
        private static void AddSurfaceMarks(Builder b, string key, Vector3 p, Vector3 size)
        {
            // tiny bites and crumb studs read as noise on a small hand-carrying;
            // stamped cuts keep their clean edges.
            if (size.x < .05f || size.z < .033f || size.y < .027f) return;
            // Only flesh and baked keys get marks. Flesh gets seven triangles, crust three, and
            // doughSoft none, since it gets quads below instead.
            bool flesh = Flesh(key), baked = Baked(key);
            if (!flesh && !baked) return;
            int n = flesh ? 7 : (key == "doughSoft" ? 0 : 3);
            for (int i = 0;i < n;++i) {
                // The angle steps by 2.399 and is offset by p.x*29, so pieces at different x get
                // different layouts. The radius fraction cycles .11, .21, .31.
                float a = i * 2.399f + p.x * 29f, r = .11f + (i % 3) * .10f;
                float x = Mathf.Cos(a) * size.x * r, z = Mathf.Sin(a) * size.z * r;
                // Sets y on an ellipsoid cap with half-height size.y/2 and adds .0007. At r = .11,
                // (2x/size.x)² ≤ .0484, so the mark sits at least at .975 of the half-height.
                float y = (size.y * .5f) * Mathf.Sqrt(Mathf.Max(0f, 1f - (4f * x * x) / (size.x * size.x) - (4f * z * z) / (size.z * size.z))) + .0007f;
                Vector3 c = p + new Vector3(x, y, z); float w = size.x * (.023f + (i % 3) * .009f), l = size.z * (.035f + (i % 2) * .025f);
                // Every third mark is fiber (flesh) or split (baked); the rest are scorch.
                string material = flesh ? (i % 3 == 0 ? "fiber" : "scorch") : (i % 3 == 0 ? "split" : "scorch");
                b.Tri(material, c + new Vector3(-w, 0, -l * .3f), c + new Vector3(w * .25f, .001f, l), c + new Vector3(w, 0, -l));
            }
            // Five dough splits sit at x = -.15 to .15 of size.x, each .075 of size.x long and
            // sloping .001 down.
            if (key == "doughSoft") for (int i = 0;i < 5;++i) {
                float x = (i - 2) * size.x * .075f, z = Mathf.Sin(i * 1.7f) * size.z * .018f;
                float y = (size.y * .5f) * Mathf.Sqrt(1f - (4f * x * x) / (size.x * size.x)) + .001f;
                // a small porous split and its crumb shadow; no long voxel stripe.
                b.Quad("split", p + new Vector3(x, y, z), p + new Vector3(x, y, z + .004f), p + new Vector3(x + size.x*.075f, y - .001f, z + .007f), p + new Vector3(x + size.x*.075f, y - .001f, z + .003f));
            }
        }

        private static void CustardTart(Builder b)
        {
            // uneven rolled pastry, not a lathe disc
            float[] radius = { 0, .076f, .089f, .108f, .129f, .137f, .131f, .118f, .109f },
                    height = { .003f, .003f, .009f, .044f, .090f, .101f, .110f, .099f, .078f };
            // The first two rows stay flat and round. Higher rows get undulation scaled by j/8
            // plus a small height wobble.
            Func<int,float,Vector3> Shell = (j,a) => {
                float undulation = Mathf.Sin(a * 11f + .3f) * .0025f + Mathf.Sin(a*7f) * .0015f;
                float r = radius[j] + undulation * (j < 2 ? 0 : j / 8f);
                return P(Mathf.Cos(a) * r,
                    height[j] + (j < 2 ? 0 : Mathf.Sin(a*5f + .4f) * .002f + Mathf.Sin(a*11f)*.0018f),
                    Mathf.Sin(a) * r);
            };
            // Eight bands × 64 segments give 512 shell quads. Bands 4 to 7 use the rim material.
            for (int j = 0;j < radius.Length - 1;++j) for (int i = 0;i < 64;++i) {
                float a0 = i * Mathf.PI*2f/64f, a1 = (i+1) * Mathf.PI*2f/64f;
                float dr = radius[j+1]-radius[j], dh = height[j+1]-height[j];
                // The normal is perpendicular to the profile segment (dr, dh): the dot product is
                // dr·dh - dh·dr = 0. It ignores the undulation, so shading follows the smooth
                // profile.
                Vector3 n0=P(Mathf.Cos(a0)*dh,-dr,Mathf.Sin(a0)*dh).normalized,
                    n1=P(Mathf.Cos(a1)*dh,-dr,Mathf.Sin(a1)*dh).normalized;
                b.SurfaceQuad(j>=4?"tartRim151":"tartShell151",Shell(j,a0),Shell(j+1,a0),Shell(j+1,a1),Shell(j,a1),n0,n0,n1,n1);
            }
            // Simple concentric tart filling without large criss-crossing seam
            // lines. Shallow egg bumps provide the organic, mounded custard read.
            Func<float,float,float> CustardY = (x,z) =>
                .078f + .0015f*Mathf.Sin(x*73f + z*31f) + .001f*Mathf.Cos(z*87f - x*19f);
            // Twelve rings × 64 segments reach radius .11. Ring 0 has r0 = 0, so its inner corners
            // coincide at the centre.
            for (int ring = 0; ring < 12; ++ring) for (int i = 0;i < 64;++i) {
                float a0=i*Mathf.PI*2f/64f,a1=(i+1)*Mathf.PI*2f/64f,r0=.11f*ring/12f,r1=.11f*(ring+1)/12f;
                Vector3 a=P(Mathf.Cos(a0)*r0,0,Mathf.Sin(a0)*r0),b2=P(Mathf.Cos(a1)*r0,0,Mathf.Sin(a1)*r0),
                    c=P(Mathf.Cos(a1)*r1,0,Mathf.Sin(a1)*r1),d=P(Mathf.Cos(a0)*r1,0,Mathf.Sin(a0)*r1);
                // Only y is replaced, so the filling keeps its flat ring layout but follows
                // CustardY's bumps around .078.
                a.y=CustardY(a.x,a.z);b2.y=CustardY(b2.x,b2.z);c.y=CustardY(c.x,c.z);d.y=CustardY(d.x,d.z);
                b.SurfaceQuad("tartCustard151",a,b2,c,d,Vector3.up,Vector3.up,Vector3.up,Vector3.up);
            }
            // a small number of deterministic brown browning flecks in the custard
            for (int i = 0; i < 17; ++i) {
                // The radius uses the golden angle with a square-root spacing, spreading the
                // flecks evenly by area. i = 0 sits at about .033 and i = 16 at about .088.
                float h = i * 2.39996f, rr = .021f + .068f * Mathf.Sqrt((i + .5f) / 17f);
                float cx = Mathf.Cos(h) * rr, cz = Mathf.Sin(h) * rr; Vector3 center = P(cx, CustardY(cx, cz) + .0007f, cz);
                for (int k = 0; k < 9; ++k) {
                    // Each fleck is a nine-triangle fan. Its radius is .004 + (i % 4) × .0018,
                    // squashed to .62 along z and wobbled 22% along x.
                    float a0=k*Mathf.PI*2f/9f, a1=(k+1)*Mathf.PI*2f/9f,r3=.004f+i%4*.0018f;
                    Vector3 a=P(cx+Mathf.Cos(a0)*r3*(1+.22f*Mathf.Sin(k*3+i)),0,cz+Mathf.Sin(a0)*r3*.62f),
                        c=P(cx+Mathf.Cos(a1)*r3*(1+.22f*Mathf.Sin((k+1)*3+i)),0,cz+Mathf.Sin(a1)*r3*.62f);
                    // The rim is lifted .0006 and the centre .0007 above the custard, so the
                    // flecks sit just above the filling.
                    a.y=CustardY(a.x,a.z)+.0006f;c.y=CustardY(c.x,c.z)+.0006f; b.Tri("tartToast151",center,c,a);
                }
            }
        }

        private static void EmberRoast(Builder b)
        {
            // varied mushroom profiles
            for (int i = 0;i < 5;++i) { Vector3 base_=P((i-2)*.040f,.018f+(i%2)*.009f,(i%2-.5f)*.050f); DetailedMushroom(b,base_,Quaternion.Euler(0,i*24-44,0),1.08f,i%2==0); Ribbon(b,"mushroomCream",base_+P(0,.009f,0),.054f,.024f,i*24-44,.012f,.009f); }
            WholeMushroom(b,P(-.040f,.022f,.015f),1.05f,"cap_purple",Quaternion.Euler(68,-27,19)); WholeMushroom(b,P(.022f,.029f,-.012f),1.06f,"cap_roast",Quaternion.Euler(-51,39,-26));
            DetailedMushroom(b,P(.059f,.053f,.028f),Quaternion.Euler(8,51,-4),.88f,true); DetailedMushroom(b,P(-.018f,.050f,.063f),Quaternion.Euler(9,-58,6),.86f,false);
            // Four reduction ribbons share yaw 53, alternate z by ±.014 and sit at height .063.
            for (int i=0;i<4;++i) Ribbon(b,"berryReduction134",P((i-1.5f)*.038f,.063f,(i%2-.5f)*.028f),.049f,.004f,53,.013f,.005f);
            // Five berries step .014 along x at low height, alternating z between .074 and .082.
            for (int i=0;i<5;++i) Berry(b,"berry",P(-.09f+i*.014f,.016f,.074f+(i%2)*.008f),.014f);
        }
    }
}
