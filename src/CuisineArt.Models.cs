/*
 * Builds procedural 3D models for accessory pieces and food items, exports them to disk, and
 * prepares icons and textures for them. Each model method creates a child object, adds shapes
 * through a Builder, calls Finish once with a palette, adds BoxColliders on the root, and stores
 * the result in the Visuals dictionary. Export writes one of these visuals as OBJ/MTL files with
 * PNG textures, plus a JSON shape count for HT_F_ ids. Icon, ClearHoney and RenderTransparent
 * produce sprites, transparent honey materials and alpha images, with Icons and FoodSurfaces
 * caching results by key.
 */
using BepInEx;
using Jotunn.Entities;
using Jotunn.Managers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace HearthTable
{
    internal static partial class CuisineArt
    {
        /// <summary>
        /// Multiplies every profile value by scale, so one call sizes the body, cloth cover, rope
        /// band and front panel together; p is added unscaled. At scale .62 the body's top height
        /// of .34 becomes about .21.
        /// </summary>
        static void Jar(Builder b, Vector3 p, float scale, string body)
        {
            // The body outline starts and ends at radius 0, which closes the bottom and the top;
            // heights never decrease along the list.
            b.Lathe(body, p, new[] { 0f, .11f, .15f, .17f, .16f, .105f,
                .105f, 0f }.Select(v => v * scale).ToArray(),
                new[] { 0f, 0f, .05f, .18f, .26f, .3f, .34f, .34f }.Select(
                v => v * scale).ToArray(), 16);
            // The cloth cover spans heights .305 to .35, overlapping the top of the body.
            b.Lathe("cloth", p, new[] { .108f, .135f, .112f, 0f }.Select(
                v => v * scale).ToArray(),
                new[] { .305f, .329f, .35f, .35f }.Select(
                v => v * scale).ToArray(), 16);
            // The rope radii of .113–.114 sit just outside the neck radius of .105, so the band
            // stays visible over the body.
            b.Lathe("rope", p, new[] { .113f, .114f, .113f }.Select(
                v => v * scale).ToArray(),
                new[] { .31f, .32f, .33f }.Select(
                v => v * scale).ToArray(), 16);
            b.Box("cloth", p + new Vector3(0, .16f, .164f) * scale,
                new Vector3(.105f, .1f, .012f) * scale);
            // This strip sits .01 further forward in z than the cloth panel above, so it lies on
            // the panel's front face.
            b.Box("glaze", p + new Vector3(0, .16f, .174f) * scale,
                new Vector3(.016f, .06f, .006f) * scale);
        }
        /// <summary>
        /// Only "Ferment" and "Strainer" are matched, exactly; any other id gets the cooling rack.
        /// Colliders are placed in unscaled units, and every BoxCollider on root, not just the ones
        /// added here, is then scaled by AccessoryScale to match the scaled visual.
        /// </summary>
        internal static GameObject AccessoryModel(GameObject root, string id)
        {
            var vis = new GameObject("ReplaceableVisual");
            // Copying the root's layer keeps the visual on the same layer; passing false keeps the
            // local coordinates the builder uses.
            vis.layer = root.layer; vis.transform.SetParent(root.transform, false);
            var b = new Builder(vis);
            if (id == "Ferment")
            {
                b.Box("wood", new Vector3(0, -.22f, .23f), new Vector3(1.34f, .065f, .45f));
                // side takes only -1 and 1, mirroring each post, foot and fitting across x = 0.
                for (int side = -1; side <= 1; side += 2) {
                    b.Box("darkwood", new Vector3(side * .51f, -.15f, .025f), new Vector3(.095f, .5f, .05f));
                    b.Rod("wood", new Vector3(side * .51f, -.36f, .045f), new Vector3(side * .51f, -.25f, .38f), .045f, 4);
                    b.Rod("metal", new Vector3(side * .51f, .02f, .046f), new Vector3(side * .51f, .02f, .067f), .021f, 8);
                }
                // Places three jars at x -.4, 0 and .4; the centre one is larger (1.15) and
                // glazed, and the outer two are .95 and clay.
                for (int i = -1; i <= 1; i++) Jar(b, new Vector3(i * .4f, -.183f, .24f),
                    i == 0 ? 1.15f : .95f, i == 0 ? "glaze" : "clay");
                // This box matches the base board but is slightly taller (.075 against .065).
                Collider(root, new Vector3(0, -.22f, .23f), new Vector3(1.34f, .075f, .45f));
                // Adds one box per jar at that jar's x.
                for (int i = -1; i <= 1; i++) Collider(root, new Vector3(i * .4f, -.01f, .24f), new Vector3(.34f, .39f, .34f));
            }
            else if (id == "Strainer")
            {
                b.Box("wood", new Vector3(0, .035f, 0), new Vector3(.6f, .07f, .47f));
                for (int side = -1; side <= 1; side += 2)
                {
                    b.Box("darkwood", new Vector3(side * .25f, .4f, 0), new Vector3(.065f, .75f, .08f));
                    b.Rod("wood", new Vector3(side * .25f, .18f, 0), new Vector3(side * .14f, .06f, 0), .026f, 4);
                }
                b.Rod("wood", new Vector3(-.3f, .75f, 0), new Vector3(.3f, .75f, 0), .037f, 8);
                Bowl(b, new Vector3(0, .073f, 0), .205f, .13f, "glaze", 16);
                // A flat disc only .008 tall at height .17, drawn as the liquid surface.
                b.Lathe("broth", new Vector3(0, .17f, 0), new[] { 0f, .173f, .173f, 0f },
                    new[] { 0f, 0f, .008f, .008f }, 16);
                AccessoryFilterCloth(b);
                for (int side = -1; side <= 1; side += 2) b.Rod("rope", new Vector3(side * .16f, .61f, 0), new Vector3(side * .16f, .76f, 0), .008f, 6);
                b.Ellipsoid("gold", new Vector3(0, .26f, 0), new Vector3(.018f, .027f, .018f), 6, 4);
                Collider(root, new Vector3(0, .04f, 0), new Vector3(.6f, .08f, .47f));
                for (int side = -1; side <= 1; side += 2) Collider(root, new Vector3(side * .25f, .41f, 0), new Vector3(.075f, .75f, .1f));
                Collider(root, new Vector3(0, .48f, 0), new Vector3(.34f, .3f, .34f));
                Collider(root, new Vector3(0, .75f, 0), new Vector3(.65f, .075f, .09f));
            }
            else
            {
                CoolingRack(b);
                Collider(root, new Vector3(0, .54f, 0), new Vector3(1.27f, .2f, .81f));
                for (int e = -1; e <= 1; e += 2) Collider(root, new Vector3(e * .64f, .405f, 0), new Vector3(.14f, .045f, .24f));
                // Adds four leg boxes at x ±.49 and z ±.27.
                for (int x = -1; x <= 1; x += 2) for (int z = -1; z <= 1; z += 2)
                        Collider(root, new Vector3(x * .49f, .23f, z * .27f), new Vector3(.13f, .46f, .13f));
                Collider(root, new Vector3(0, .13f, 0), new Vector3(1.12f, .055f, .66f));
            }
            // Detail shapes are added for every id, after the branch geometry and before Finish.
            AccessoryDetails(b, id);
            b.Finish(AccessoryPalette(id));
            // Scaling the visual does not affect colliders on root, which is why the loop below
            // scales them separately.
            vis.transform.localScale = Vector3.one * AccessoryScale;
            foreach (var collider in root.GetComponents<BoxCollider>())
            {
                // The centre is scaled as well as the size, so offset boxes stay aligned. With a
                // scale of 2, a centre at y .54 moves to 1.08.
                collider.center = collider.center * AccessoryScale;
                collider.size = collider.size * AccessoryScale;
            }
            // Each call overwrites any earlier visual cached under "HT_A_" + id.
            Visuals["HT_A_" + id] = vis;
            return vis;
        }
        static void Collider(GameObject root, Vector3 p, Vector3 s)
        {
            // Always adds a new collider and never reuses an existing one.
            var c = root.AddComponent<BoxCollider>(); c.center = p; c.size = s;
        }
        /// <summary>
        /// Hides the prefab's renderers, disables its colliders and removes its LODGroups, then
        /// builds the new model under a reset "attach" child. HT_U_ ids go to RawOvenModel, HT_F_
        /// ids need an authored model or an exception is thrown, and every other id gets the
        /// intermediate dough or jar model.
        /// </summary>
        internal static GameObject FoodModel(GameObject root, Dish dish)
        {
            foreach (var renderer in root.GetComponentsInChildren<Renderer>(true))
                renderer.enabled = false;
            foreach (var lod in root.GetComponentsInChildren<LODGroup>(true))
                Object.DestroyImmediate(lod);
            var attach = root.transform.Find("attach");
            // A missing child is created, so the model always has an attach transform under root.
            if (!attach) {
                var made = new GameObject("attach");
                made.transform.SetParent(root.transform, false);
                attach = made.transform;
            }
            // Resetting the transform places the new visual at the root's origin, whatever offset
            // the prefab's attach had.
            attach.localPosition = Vector3.zero;
            attach.localRotation = Quaternion.identity;
            attach.localScale = Vector3.one;
            var vis = new GameObject("HT_OriginalModel");
            vis.layer = root.layer;
            vis.transform.SetParent(attach, false);
            // Only the colliders present now are disabled; the ones added later in this method
            // stay enabled.
            foreach (var collider in root.GetComponentsInChildren<Collider>(true))
                collider.enabled = false;
            if (dish.id.StartsWith("HT_U_",
                StringComparison.Ordinal)) return RawOvenModel(root, vis, dish);
            bool refined = dish.id.StartsWith("HT_F_");
            var b = new Builder(vis, refined ? dish.id : null);
            // The text after the five-character "HT_F_" prefix must parse as an integer, or
            // int.Parse throws; "HT_F_13" gives ordinal 12.
            int ordinal = refined ? int.Parse(dish.id.Substring(5)) - 1 : 0;
            // Refined ordinals 0–47 take tier ordinal / 6 (ordinal 12 gives tier 2), and ordinal
            // 48 and above use dish.tier. Other dishes take level - 1 clamped to 0–7, so levels 0
            // and 1 both give 0 and level 10 gives 7.
            int tier = refined ? ordinal >= 48 ? dish.tier : ordinal / 6 :
                Mathf.Clamp(dish.level - 1, 0, 7);
            if (!refined)
            {
                // FindIndex returns -1 for an id not in the list. Because -1 % 2 and -1 % 3 are
                // both -1 in C#, such a dish gets a glazed jar and a berry blob.
                int type = Array.FindIndex(Plugin.Data.intermediates,
                    x => x.id == dish.id);
                // Draws three lumps at x -.072, 0 and .072; only the middle one (l = 1) is pushed
                // .02 forward in z.
                if (dish.id == "HT_M_Dough" || dish.id == "HT_M_Oat")
                    for (int l = 0; l < 3; l++) b.Ellipsoid(
                        dish.id == "HT_M_Oat" ? "gold" : "pale",
                        new Vector3((l - 1) * .072f, .07f, l % 2 * .02f),
                        new Vector3(.105f, .09f, .13f), 10, 6);
                else
                {
                    Jar(b, Vector3.zero, .62f, type % 2 == 0 ? "clay" : "glaze");
                    // The blob colour cycles with the index: 0, 3, 6… green; 1, 4… gold; 2, 5…
                    // berry.
                    b.Ellipsoid(type % 3 == 0 ?
                        "green" : type % 3 == 1 ? "gold" : "berry",
                        new Vector3(0, .1f, .11f),
                        new Vector3(.04f, .032f, .012f), 8, 4);
                }
                Collider(root, new Vector3(0, .11f, 0), new Vector3(.29f, .22f, .24f));
                b.Finish(Palette(tier)); Visuals[dish.id] = vis;
                return vis;
            }
            // IndividualFood gets the 1-based number again and returns false when no model exists
            // for it.
            if (IndividualFood(b, ordinal + 1))
            {
                // Number 62 gets a taller collider (.26 against .24) whose centre is raised to
                // match.
                Collider(root, new Vector3(0, ordinal + 1 == 62 ? .12f : .09f, 0),
                    new Vector3(.46f, ordinal + 1 == 62 ? .26f : .24f, .4f));
                b.Finish(RefinedPalette(tier));
                Visuals[dish.id] = vis;
                return vis;
            }
            // By this point the original renderers are already hidden and its colliders disabled.
            throw new InvalidOperationException("Missing authored food model: " + dish.id);
        }
        /// <summary>
        /// The radius runs 0, .9r, r, .9r, 0 over heights 0, 0, h/2, h, h, which gives a closed
        /// disc widest at mid-height.
        /// </summary>
        static void Disc(Builder b, string material, Vector3 p,
            float radius, float height)
        {
            b.Lathe(material, p, new[]
            {
                0f, radius * .9f, radius, radius * .9f, 0f
            }, new[] { 0f, 0f, height * .5f, height, height }, 20);
        }
        /// <summary>
        /// Food builders get five leaves made of triangles, fanned around p; other builders get
        /// three ellipsoid leaves, each with a stem rod.
        /// </summary>
        static void Herbs(Builder b, Vector3 p)
        {
            if (b.IsFood)
            {
                for (int i = 0; i < 5; i++)
                {
                    // Angles run -.6, .35, 1.3, 2.25 and 3.2 radians, so the five leaves spread
                    // over about 3.8 radians around p.
                    float angle = i * .95f - .6f;
                    var radial = new Vector3(Mathf.Sin(angle), 0f, Mathf.Cos(angle));
                    // The tangent is the radial direction turned 90 degrees in the horizontal
                    // plane; it is used to widen each leaf sideways.
                    var tangent = new Vector3(radial.z, 0f, -radial.x);
                    // The stem starts .014 inside p. Odd leaves reach .043 instead of .034, and
                    // each later leaf tip sits .002 higher.
                    Vector3 stem = p - radial * .014f, tip = p + radial * (.034f +
                        (i % 2) * .009f) + Vector3.up * (.007f + i * .002f);
                    // Lifting mid by .009 raises a ridge along the leaf, so the two halves slope
                    // away from it.
                    Vector3 mid = Vector3.Lerp(stem, tip, .52f) + Vector3.up * .009f;
                    Vector3 left = Vector3.Lerp(stem, tip, .5f) - tangent * .012f;
                    Vector3 right = Vector3.Lerp(stem, tip, .5f) + tangent * .012f;
                    b.Tri("leaf", stem, left, mid); b.Tri("leaf", left, tip, mid);
                    b.Tri("green", stem, mid, right); b.Tri("green", mid, tip, right);
                    // These two triangles span stem, tip and one edge point, closing the leaf
                    // underneath along the stem–tip line.
                    b.Tri("leaf", stem, tip, left); b.Tri("green", stem, right, tip);
                    // The vein rods are raised .001 so they stay above the leaf surface.
                    b.Rod("leaf", stem + Vector3.up * .001f, mid + Vector3.up * .001f, .0012f, 5);
                    b.Rod("leaf", mid + Vector3.up * .001f, tip, .001f, 5);
                }
                return;
            }
            for (int i = -1; i <= 1; i++)
            {
                // The outer leaves (i = ±1) are pushed .012 forward in z, and the centre one is
                // not.
                b.Ellipsoid("leaf", p + new Vector3(i * .018f, 0,
                    Mathf.Abs(i) * .012f), new Vector3(.026f, .008f, .057f), 6, 3);
                b.Rod("green", p + new Vector3(i * .017f, .005f, -.008f),
                    p + new Vector3(i * .017f, .005f, .035f), .002f, 4);
            }
        }
        /// <summary>
        /// Writes every MeshFilter under the visual into one OBJ, with a group and material
        /// reference per filter, an MTL entry for each filter, and a PNG for each Texture2D main
        /// texture. HT_F_ ids also get a JSON file of their ShapeAudit counts, or an empty object
        /// when none are recorded.
        /// </summary>
        internal static void Export(string folder, string id, GameObject visual)
        {
            Directory.CreateDirectory(folder);
            var obj = new StringBuilder("mtllib " + id + ".mtl\n");
            // OBJ indices are 1-based and shared by all groups in the file, so offset starts at 1
            // and moves past each mesh's vertices.
            var mtl = new StringBuilder(); int offset = 1;
            foreach (var filter in visual.GetComponentsInChildren<MeshFilter>(true))
            {
                // Each filter needs a MeshRenderer on the same object; the material name is used
                // both as the MTL name and as the PNG file name.
                var mesh = filter.sharedMesh; var material = filter.GetComponent<MeshRenderer>().sharedMaterial;
                string name = material.name; obj.Append("g " + filter.name + "\nusemtl " + name + "\n");
                // Negating z turns Unity's left-handed coordinates into OBJ's right-handed ones;
                // InvariantCulture makes the decimal separator a dot in every locale.
                foreach (var v in mesh.vertices) obj.AppendFormat(
                    System.Globalization.CultureInfo.InvariantCulture,
                    "v {0} {1} {2}\n", v.x, v.y, -v.z);
                // Faces reuse one index for v, vt and vn, which lines up because a Unity mesh
                // stores one uv and one normal per vertex.
                foreach (var t in mesh.uv)
                    obj.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                        "vt {0} {1}\n", t.x, t.y);
                foreach (var n in mesh.normals)
                    obj.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                        "vn {0} {1} {2}\n", n.x, n.y, -n.z);
                int[] tri = mesh.triangles;
                for (int i = 0; i < tri.Length; i += 3)
                {
                    // The mesh is authored for Unity's left-handed winding.
                    // Mirroring Z changes it, so write the OBJ faces with the
                    // same reversal or importers see every facet inside out.
                    int a = offset + tri[i], c = offset + tri[i + 2],
                        d = offset + tri[i + 1];
                    obj.AppendFormat("f {0}/{0}/{0} {1}/{1}/{1} {2}/{2}/{2}\n",
                        a, c, d);
                }
                // For example, if the first mesh has 24 vertices, the second mesh's vertex 0 is
                // written as index 25.
                offset += mesh.vertexCount;
                mtl.Append("newmtl " + name + "\nKd 1 1 1\nmap_Kd " + name + ".png\n\n");
                // Textures that are not Texture2D, or missing textures, get an MTL line but no PNG
                // file.
                var texture = material.mainTexture as Texture2D; if (texture)
                    File.WriteAllBytes(Path.Combine(folder, name + ".png"), texture.EncodeToPNG());
            }
            File.WriteAllText(Path.Combine(folder, id + ".obj"), obj.ToString());
            File.WriteAllText(Path.Combine(folder, id + ".mtl"), mtl.ToString());
            if (id.StartsWith("HT_F_")) File.WriteAllText(
                Path.Combine(folder, id + "-shapes.json"),
                Newtonsoft.Json.JsonConvert.SerializeObject(
                ShapeAudit.ContainsKey(id) ? ShapeAudit[id] :
                new Dictionary<string, int>(), Newtonsoft.Json.Formatting.Indented));
        }
        /// <summary>
        /// Returns the cached sprite when present, otherwise loads
        /// "HearthTable.icons.&lt;id&gt;.png" from this assembly. A missing resource returns null
        /// and is not cached, so every later call looks it up again.
        /// </summary>
        internal static Sprite Icon(string id)
        {
            if (Icons.TryGetValue(id, out var icon)) return icon;
            using (var stream = Assembly.GetExecutingAssembly()
                .GetManifestResourceStream("HearthTable.icons." + id + ".png"))
            {
                if (stream == null) return null;
                var bytes = new byte[stream.Length];
                // Read may return fewer bytes than asked for, so the loop continues until the
                // buffer is full; a return of 0 before then means the stream ended early.
                for (int read = 0, chunk; read < bytes.Length;
                     read += chunk)
                {
                    chunk = stream.Read(bytes, read, bytes.Length - read);
                    if (chunk == 0) throw new EndOfStreamException();
                }
                // Only "HT_Hearty" gets a mipmap chain, trilinear filtering and clamped wrapping.
                bool hudIcon = id == "HT_Hearty";
                // The 2x2 size is temporary; LoadImage resizes the texture to the image's size.
                var texture = new Texture2D(2, 2, TextureFormat.RGBA32,
                    hudIcon) { name = id + "_icon" };
                if (!texture.LoadImage(bytes)) throw new Exception("Invalid icon " + id);
                if (hudIcon)
                {
                    // Recalculates mipmaps from the loaded image and keeps the texture readable.
                    texture.Apply(true, false);
                    texture.filterMode = FilterMode.Trilinear;
                    texture.wrapMode = TextureWrapMode.Clamp;
                }
                // The pivot is centred at 100 pixels per unit, so a 200-pixel icon spans 2 units.
                icon = Sprite.Create(texture,
                    new Rect(0, 0, texture.width, texture.height),
                    new Vector2(.5f, .5f), 100f); icon.name = id + "_icon";
                Icons[id] = icon; return icon;
            }
        }

        /// <summary>
        /// Over black a pixel reads a·c, and over white it reads a·c + (1 − a), so their difference
        /// per channel is 1 − a. With white .8 and black .3, the difference is .5, alpha is .5 and
        /// the recovered colour is .3 / .5 = .6.
        /// </summary>
        internal static Texture2D RenderTransparent(Camera camera, int size)
        {
            var previousActive = RenderTexture.active;
            // The render texture has a 24-bit depth buffer so the camera can depth-test while
            // rendering.
            var rt = new RenderTexture(size, size, 24);
            // Render the camera's scene over both black and white, then
            // derive alpha from the difference between the two images.
            camera.targetTexture = rt;
            var transparency = new Texture2D(size, size,
                TextureFormat.RGBA32, false);
            camera.backgroundColor = Color.black; camera.Render();
            // ReadPixels copies from the active render texture, so rt is made active before each
            // read.
            RenderTexture.active = rt;
            transparency.ReadPixels(new Rect(0, 0, size, size), 0, 0);
            // GetPixels returns a copy, so the second read into the same texture does not
            // overwrite the black image.
            transparency.Apply(); var black = transparency.GetPixels();
            camera.backgroundColor = Color.white; camera.Render();
            RenderTexture.active = rt;
            transparency.ReadPixels(new Rect(0, 0, size, size), 0, 0);
            transparency.Apply(); var white = transparency.GetPixels();
            for (int i = 0; i < black.Length; i++)
            {
                float alpha = 1f - Mathf.Clamp01(Mathf.Max(
                    white[i].r - black[i].r,
                    white[i].g - black[i].g,
                    white[i].b - black[i].b));
                // Pixels with alpha below .01 become fully clear, which avoids dividing the colour
                // by a value near zero.
                black[i] = alpha < .01f ? Color.clear : new Color(
                    black[i].r / alpha, black[i].g / alpha,
                    black[i].b / alpha, alpha);
            }
            transparency.SetPixels(black); transparency.Apply();
            // The caller's previous active render texture is restored, while the camera keeps the
            // white background set above.
            camera.targetTexture = null; RenderTexture.active = previousActive;
            rt.Release(); Object.DestroyImmediate(rt);
            return transparency;
        }
        /// <summary>
        /// Returns the material cached for key when present. Otherwise it copies the first
        /// Standard-shader material under the Bread prefab's attach child (First throws if none
        /// exists) and switches it to premultiplied transparency. It also gives the copy a 64x64
        /// noise texture whose colour and alpha depend on the key.
        /// </summary>
        static Material ClearHoney(string key, Dictionary<string, Material> palette)
        {
            if (FoodSurfaces.TryGetValue(key, out var existing)) return existing;
            var bread = PrefabManager.Instance
                .GetPrefab("Bread").transform.Find("attach")
                .GetComponentsInChildren<MeshRenderer>(true)
                .Select(r => r.sharedMaterial)
                .First(candidate => candidate.shader.name == "Standard");
            var material = new Material(bread) { name = "HT_Clear_" + key };
            // Throws when any of these properties is missing, so the material is only built when
            // the settings below can take effect.
            foreach (var property in new[] { "_Mode", "_SrcBlend", "_DstBlend",
                "_ZWrite", "_Glossiness", "_Color" })
                if (!material.HasProperty(property))
                    throw new Exception("Actual Standard material lacks " + property);
            // These values match the Standard shader's Transparent mode: blend One and
            // OneMinusSrcAlpha, with depth writes off.
            material.SetFloat("_Mode", 3); material.SetInt("_SrcBlend", 1);
            material.SetInt("_DstBlend", 10); material.SetInt("_ZWrite", 0);
            material.DisableKeyword("_ALPHATEST_ON");
            material.DisableKeyword("_ALPHABLEND_ON");
            material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
            material.SetOverrideTag("RenderType", "Transparent");
            // The gleam layer uses queue 3001, so it draws after the other honey materials at
            // 3000.
            material.renderQueue = key == "honeyGleam154" ? 3001 : 3000;
            material.SetFloat("_Metallic", 0f);
            material.SetFloat("_Glossiness", key == "honeyPool154" ? .78f : .69f);
            material.SetColor("_Color", Color.white);
            material.SetTexture("_BumpMap", null);
            material.SetTexture("_MetallicGlossMap", null);
            const int n = 64;
            // Each known key has its own base alpha, and any other key falls back to .39.
            float alpha = key == "honeyGleam154" ? .72f : key == "honeyDense154" ? .63f : key == "honeyPool154" ? .68f : key == "honeyEdge154" ? .27f : .39f;
            var texture = new Texture2D(n, n, TextureFormat.RGBA32, false) { name = material.name + "_Albedo" };
            var pixels = new Color[n * n];
            for (int y = 0; y < n; y++) for (int x = 0; x < n; x++)
                {
                    float grain = Mathf.PerlinNoise(x * .055f + 8, y * .065f + 31);
                    // Gleam is a single light colour, dense blends between two darker tones, and
                    // every other key uses a third pair of tones, all mixed by grain.
                    Color baseHoney = key == "honeyGleam154" ?
                        C("FFE9B5") : key == "honeyDense154" ?
                        Color.Lerp(C("914307"), C("CB7914"), grain) :
                        Color.Lerp(C("A05A0B"), C("E3A42A"), grain);
                    // Alpha varies from .93 to 1.07 times the base; for gleam's .72, that is about
                    // .67 to .77.
                    baseHoney.a = alpha * (.93f + grain * .14f);
                    pixels[y * n + x] = baseHoney;
                }
            texture.SetPixels(pixels); texture.Apply();
            texture.filterMode = FilterMode.Bilinear;
            texture.wrapMode = TextureWrapMode.Repeat;
            material.mainTexture = texture; material.mainTextureScale = Vector2.one;
            material.mainTextureOffset = Vector2.zero; FoodSurfaces[key] = material;
            return material;
        }
        /// <summary>
        /// Builds a grain body from 6 × 8 quads, with k running along its length and t around it.
        /// The cross-section is an ellipse .64 times as tall as it is wide, and it narrows toward
        /// both ends. Every point is rotated by angle about Y, scaled by s and moved to p.
        /// </summary>
        static void DetailedGrain(Builder b, Vector3 p, float angle, float s)
        {
            var q = Quaternion.Euler(0, angle, 0);
            Func<Vector3, Vector3> tr = x => p + q * x * s;
            Func<int, int, Vector3> at = (k, t) => {
                float x = (k / 6f - .5f) * .018f, a = t * Mathf.PI / 4;
                // At the centre (x = 0) the half-width is .0042, and at the ends (x = ±.009) it is
                // about .00054. Max(0, …) keeps the Pow base from going negative.
                float half = .0042f * Mathf.Pow(Mathf.Max(0, 1 - Mathf.Pow(x / .0092f, 2)), .65f);
                return tr(new Vector3(x, Mathf.Sin(a) * half * .64f, Mathf.Cos(a) * half));
            };
            // At t = 8 the angle reaches 2π, the same point as t = 0, so each ring closes.
            for (int k = 0; k < 6; k++) for (int t = 0; t < 8; t++)
                    b.Quad("grain134", at(k, t), at(k + 1, t), at(k + 1, t + 1), at(k, t + 1));
            b.Rod("grainCrease134", tr(new Vector3(-.0055f, .0025f, 0)),
                tr(new Vector3(.005f, .0025f, .0005f)), .00045f * s, 5);
        }
        /// <summary>
        /// Extrudes an 11-point outline between heights .007 and -.006. Each edge adds a face
        /// triangle fanned from a point near the middle, a side quad and, for the first six edges,
        /// a rim rod. It then adds nine gill rods and three crease rods on top of the face.
        /// </summary>
        static void DetailedMushroom(Builder b, Vector3 p, Quaternion rot,
            float s, bool magic)
        {
            var profile = new[] { new Vector2(-.054f, 0), new Vector2(-.047f, .023f),
                new Vector2(-.025f, .038f), new Vector2(0, .044f), new Vector2(.028f, .037f),
                new Vector2(.05f, .019f), new Vector2(.053f, -.001f),
                new Vector2(.014f, -.005f), new Vector2(.011f, -.034f),
                new Vector2(-.012f, -.033f), new Vector2(-.015f, -.003f) };
            // Outline x and y map to local x and z, and y sets the height; the result is scaled by
            // s, rotated by rot and moved to p.
            Func<Vector2, float, Vector3> world = (a, y) => p + rot * (new Vector3(a.x, y, a.y) * s);
            for (int i = 0; i < profile.Length; i++)
            {
                // The modulo joins the last outline point back to the first, closing the shape.
                var a = profile[i]; var c = profile[(i + 1) % profile.Length];
                b.Tri("mushroomCut134", world(new Vector2(0, .009f), .008f),
                    world(a, .007f), world(c, .007f));
                b.Quad(magic ? "cap_purple" : "cap_roast", world(a, .007f),
                    world(a, -.006f), world(c, -.006f), world(c, .007f));
                // i < 6 puts rims only on the edges from point 0 through point 6, which is the
                // curved top of the outline.
                if (i < 6) b.Rod(magic ? "cap_purple" : "cap_roast", world(a, .0078f),
                    world(c, .0078f), .0017f * s, 6);
            }
            for (int i = 0; i < 9; i++)
            {
                // Gill positions run from -.036 to .036 in steps of .009.
                float x = (i - 4) * .009f;
                // Gill ends reach z .025 at the centre and about .016 at the outermost gills,
                // following .015 + .01 · (1 − |x| / .04).
                b.Rod("gill", world(new Vector2(x * .3f, .001f), .009f),
                    world(new Vector2(x, .015f + .01f * (1 - Mathf.Abs(x) / .04f)), .009f),
                    .00075f * s, 5);
            }
            for (int i = 0; i < 3; i++) b.Rod("grainCrease134",
                world(new Vector2((i - 1) * .005f, -.006f), .008f),
                world(new Vector2((i - 1) * .004f, -.027f), .008f), .0006f * s, 5);
        }
    }
}
