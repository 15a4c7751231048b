// Stand-in for the game's vanilla content (global namespace): a plain replacement written from the mod's calls, not the
// game's own code or data. GameWorld.CreateVanilla() builds the vanilla templates the mod names, under one inactive
// "VanillaPrefabs" holder so that none of them wakes until it is instantiated into the world:
//   every item of the embedded "Stubs.vanilla-items.json" (ItemDrop with its shared data, a blank icon, a child
//   "attach" with a cube MeshFilter and a MeshRenderer on a "Standard" material); the Hammer's PieceTable;
//   the pieces piece_cauldron, piece_bench01, wood_beam, stone_floor, fermenter, piece_oven (one LoxPieUncooked ->
//   LoxPie conversion, 50 s) and cauldron_ext3_butchertable (a StationExtension of the cauldron);
//   ZNetScene.instance (every template), ObjectDB.instance (items, a few vanilla recipes, one SE_Rested "Rested"),
//   Localization.instance (English and Korean tables, English selected) and, in the scene, a Hud and an
//   InventoryGui with their UI rows (VanillaScene.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Builds the vanilla templates and keeps them findable by name. In this stub, ZNetScene.GetPrefab
/// scans m_prefabs by object name on every call, so it still finds the templates that CreateVanilla
/// adds after Awake has run. The game's ZNetScene instead answers GetPrefab from a name-hash table
/// that it fills from its prefab lists in Awake.
/// </summary>
public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new List<GameObject>();
    private void Awake() => instance = this;
    public GameObject GetPrefab(string name)
    {
        foreach (GameObject prefab in m_prefabs) if (prefab && prefab.name == name) return prefab;
        return null;
    }
}

public static partial class GameWorld
{
    private sealed class Row { public string name, token, english, korean, type; public float food, stamina, eitr, regen, burnTime; }

    private static GameObject s_holder;
    private static Shader s_standard, s_pieceShader;
    private static Mesh s_itemCube, s_pieceCube;
    private static readonly Dictionary<string, ItemDrop> s_items = new Dictionary<string, ItemDrop>();

    public static void CreateVanilla()
    {
        s_items.Clear();
        s_holder = new GameObject("VanillaPrefabs");
        s_holder.SetActive(false);
        const ShaderPropertyType F = ShaderPropertyType.Float, R = ShaderPropertyType.Range, T = ShaderPropertyType.Texture, C = ShaderPropertyType.Color;
        s_standard = new Shader("Standard", ("_Color", C), ("_MainTex", T), ("_Mode", F), ("_SrcBlend", F), ("_DstBlend", F), ("_ZWrite", F),
            ("_Glossiness", R), ("_Metallic", R), ("_BumpMap", T), ("_MetallicGlossMap", T));
        s_pieceShader = new Shader("Custom/Piece", ("_MainTex", T), ("_Color", C), ("_BumpMap", T), ("_Glossiness", R), ("_Metallic", R));
        s_itemCube = Cube("VanillaItemCube", .25f);
        s_pieceCube = Cube("VanillaPieceCube", 1f);
        new Localization();
        ZNetScene.instance = new GameObject("_ZNetScene").AddComponent<ZNetScene>();
        ObjectDB.instance = new GameObject("_ObjectDB").AddComponent<ObjectDB>();
        ObjectDB db = ObjectDB.instance;

        using (Stream stream = typeof(GameWorld).Assembly.GetManifestResourceStream("Stubs.vanilla-items.json"))
            foreach (Row row in JsonSerializer.Deserialize<List<Row>>(stream, new JsonSerializerOptions { IncludeFields = true }))
                db.m_items.Add(MakeItem(row).gameObject);

        // Pieces: resources are vanilla items, so every hammer piece resolves them.
        Piece cauldron = MakePiece("piece_cauldron", "piece_cauldron", "Cauldron", "가마솥", Piece.PieceCategory.Crafting, ("Stone", 10));
        CraftingStation cauldronStation = cauldron.gameObject.AddComponent<CraftingStation>();
        cauldronStation.m_name = "$piece_cauldron";
        Model(cauldron.gameObject, "model", PieceMaterial("cauldron", new Color(.2f, .2f, .22f)), new Vector3(1f, .8f, 1f));

        Piece bench = MakePiece("piece_bench01", "piece_workbench", "Workbench", "작업대", Piece.PieceCategory.Crafting, ("Wood", 10));
        bench.gameObject.AddComponent<WearNTear>().m_new = Model(bench.gameObject, "New", PieceMaterial("bench", new Color(.55f, .4f, .25f)), new Vector3(2f, .9f, 1f));
        bench.gameObject.AddComponent<CraftingStation>().m_name = "$piece_workbench";
        Child(bench.gameObject, "crafting_area");

        Piece beam = MakePiece("wood_beam", "piece_woodbeam", "Wood beam", "나무 기둥", Piece.PieceCategory.BuildingWorkbench, ("Wood", 2));
        beam.gameObject.AddComponent<WearNTear>().m_new = Model(beam.gameObject, "new", PieceMaterial("wood_beam", new Color(.6f, .45f, .3f)), new Vector3(2f, .2f, .2f));

        Piece floor = MakePiece("stone_floor", "piece_stonefloor", "Stone floor", "돌 바닥", Piece.PieceCategory.BuildingStonecutter, ("Stone", 6));
        floor.gameObject.AddComponent<WearNTear>().m_new = Model(floor.gameObject, "new", PieceMaterial("stone_floor", new Color(.5f, .5f, .5f)), new Vector3(2f, .2f, 2f));

        Piece fermenter = MakePiece("fermenter", "piece_fermenter", "Fermenter", "발효기", Piece.PieceCategory.Crafting, ("FineWood", 30));
        fermenter.gameObject.AddComponent<WearNTear>().m_new = Model(fermenter.gameObject, "new", PieceMaterial("fermenter", new Color(.45f, .3f, .2f)), new Vector3(1f, 1.2f, 1f));

        Piece ovenPiece = MakePiece("piece_oven", "piece_oven", "Stone oven", "돌 화덕", Piece.PieceCategory.Crafting, ("Stone", 15), ("FineWood", 4));
        Model(ovenPiece.gameObject, "model", PieceMaterial("oven", new Color(.4f, .38f, .36f)), new Vector3(2f, 2f, 2f));
        CookingStation oven = ovenPiece.gameObject.AddComponent<CookingStation>();
        oven.m_name = "$piece_oven";
        oven.m_fuelItem = s_items["Wood"];
        oven.m_slots = Enumerable.Range(0, 4).Select(i => { Transform slot = Child(ovenPiece.gameObject, "slot" + i).transform; slot.localPosition = new Vector3(-.45f + .3f * i, 1f, 0f); return slot; }).ToArray();
        oven.m_conversion = new List<CookingStation.ItemConversion> { new CookingStation.ItemConversion { m_from = s_items["LoxPieUncooked"], m_to = s_items["LoxPie"], m_cookTime = 50f } };

        GameObject connection = Template("vfx_ExtensionConnection");
        ZNetScene.instance.m_prefabs.Add(connection);
        Piece butcher = MakePiece("cauldron_ext3_butchertable", "piece_butchertable", "Butcher's table", "정육 작업대", Piece.PieceCategory.Crafting, ("Wood", 10), ("FineWood", 2));
        butcher.gameObject.AddComponent<WearNTear>().m_new = Model(butcher.gameObject, "new", PieceMaterial("butchertable", new Color(.5f, .35f, .25f)), new Vector3(1.2f, .8f, .6f));
        StationExtension extension = butcher.gameObject.AddComponent<StationExtension>();
        extension.m_craftingStation = cauldronStation;
        extension.m_maxStationDistance = 5f;
        extension.m_connectionPrefab = connection;
        extension.m_connectionOffset = new Vector3(0f, .9f, 0f);
        extension.m_stack = false;
        extension.m_continousConnection = false;
        extension.m_hoverOffset = .5f;

        PieceTable table = Template("_HammerPieceTable").AddComponent<PieceTable>();
        table.m_pieces = new List<GameObject> { cauldron.gameObject, butcher.gameObject, ovenPiece.gameObject, bench.gameObject, beam.gameObject, floor.gameObject, fermenter.gameObject };
        s_items["Hammer"].m_itemData.m_shared.m_buildPieces = table;

        CraftingStation workbench = bench.GetComponent<CraftingStation>();
        AddRecipe("Hammer", 1, workbench, 1, ("Wood", 3), ("Stone", 2));
        AddRecipe("CarrotSoup", 1, cauldronStation, 1, ("Mushroom", 1), ("Carrot", 3));
        AddRecipe("DeerStew", 1, cauldronStation, 1, ("Blueberries", 1), ("CookedDeerMeat", 1), ("Carrot", 1));
        AddRecipe("Sausages", 4, cauldronStation, 2, ("Entrails", 4), ("RawMeat", 1), ("Thistle", 4));
        AddRecipe("OnionSoup", 1, cauldronStation, 3, ("Onion", 3));
        AddRecipe("LoxPieUncooked", 1, cauldronStation, 3, ("BarleyFlour", 4), ("Cloudberry", 2), ("LoxMeat", 2));

        SE_Rested rested = ScriptableObject.CreateInstance<SE_Rested>();
        rested.name = "Rested";
        rested.m_name = "$se_rested";
        rested.m_tooltip = "$se_rested_tooltip";
        rested.m_icon = Icon("Rested", new Color32(240, 200, 90, 255), 32);
        rested.m_healthRegenMultiplier = rested.m_staminaRegenMultiplier = rested.m_eitrRegenMultiplier = 1.5f;
        rested.m_baseTTL = 480f;
        rested.m_TTLPerComfortLevel = 60f;
        rested.m_ttl = 480f;
        db.m_StatusEffects.Add(rested);
        Word("se_rested", "Rested", "휴식함");
        Word("se_rested_tooltip", "Health, stamina and eitr regenerate faster.", "체력, 스태미나, 에이트르 회복이 빨라집니다.");
        Word("msg_nomore", "You can't carry any more $1.", "$1을(를) 더 가질 수 없습니다.");
        Localization.instance.SetupLanguage("English");

        CreateGui();
    }

    private static ItemDrop MakeItem(Row row)
    {
        GameObject go = Template(row.name);
        ItemDrop drop = go.AddComponent<ItemDrop>();
        ItemDrop.ItemData.SharedData shared = drop.m_itemData.m_shared;
        shared.m_name = "$" + row.token;
        shared.m_description = "$" + row.token + "_description";
        shared.m_itemType = Enum.Parse<ItemDrop.ItemData.ItemType>(row.type);
        shared.m_food = row.food; shared.m_foodStamina = row.stamina; shared.m_foodEitr = row.eitr; shared.m_foodRegen = row.regen; shared.m_foodBurnTime = row.burnTime;
        bool tool = shared.m_itemType == ItemDrop.ItemData.ItemType.Tool;
        shared.m_maxStackSize = tool ? 1 : shared.m_itemType == ItemDrop.ItemData.ItemType.Consumable ? 10 : 50;
        shared.m_weight = tool ? 2f : .5f;
        shared.m_icons = new[] { Icon(row.name, new Color32(0, 0, 0, 0), 8) };
        Material material = new Material(s_standard) { name = row.name + "_mat" };
        material.SetColor("_Color", Color.white);
        material.SetFloat("_Mode", 0f); material.SetFloat("_SrcBlend", 1f); material.SetFloat("_DstBlend", 0f); material.SetFloat("_ZWrite", 1f);
        material.SetFloat("_Glossiness", .2f); material.SetFloat("_Metallic", 0f);
        GameObject attach = Child(go, "attach");
        attach.AddComponent<MeshFilter>().sharedMesh = s_itemCube;
        attach.AddComponent<MeshRenderer>().sharedMaterial = material;
        Word(row.token, row.english, row.korean);
        Word(row.token + "_description", row.english, row.korean);
        ZNetScene.instance.m_prefabs.Add(go);
        return s_items[row.name] = drop;
    }

    private static Piece MakePiece(string name, string token, string english, string korean, Piece.PieceCategory category, params (string item, int amount)[] cost)
    {
        GameObject go = Template(name);
        Piece piece = go.AddComponent<Piece>();
        piece.m_name = "$" + token;
        piece.m_description = "";
        piece.m_category = category;
        piece.m_usage = category == Piece.PieceCategory.Crafting ? "Crafting" : "Building";
        piece.m_icon = Icon(name, new Color32(0, 0, 0, 0), 8);
        piece.m_resources = Requirements(cost);
        go.AddComponent<ZNetView>();
        Word(token, english, korean);
        ZNetScene.instance.m_prefabs.Add(go);
        return piece;
    }

    private static void AddRecipe(string item, int amount, CraftingStation station, int level, params (string item, int amount)[] resources)
    {
        Recipe recipe = ScriptableObject.CreateInstance<Recipe>();
        recipe.name = "Recipe_" + item;
        recipe.m_item = s_items[item];
        recipe.m_amount = amount;
        recipe.m_craftingStation = station;
        recipe.m_minStationLevel = level;
        recipe.m_resources = Requirements(resources);
        ObjectDB.instance.m_recipes.Add(recipe);
    }

    private static Piece.Requirement[] Requirements((string item, int amount)[] cost) =>
        cost.Select(c => new Piece.Requirement { m_resItem = s_items[c.item], m_amount = c.amount, m_amountPerLevel = 0, m_recover = true }).ToArray();

    private static void Word(string token, string english, string korean)
    {
        Localization.instance.AddWord("English", token, english);
        Localization.instance.AddWord("Korean", token, korean);
    }

    /// <summary>An active-self root under the inactive holder; components added afterwards never wake.</summary>
    private static GameObject Template(string name) => Child(s_holder, name);

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    private static GameObject Model(GameObject parent, string name, Material material, Vector3 scale)
    {
        GameObject go = Child(parent, name);
        go.transform.localScale = scale;
        go.transform.localPosition = new Vector3(0f, scale.y * .5f, 0f);
        go.AddComponent<MeshFilter>().sharedMesh = s_pieceCube;
        go.AddComponent<MeshRenderer>().sharedMaterial = material;
        return go;
    }

    private static Material PieceMaterial(string name, Color color)
    {
        Texture2D texture = SolidTexture(name + "_d", color, 4);
        Material material = new Material(s_pieceShader) { name = name + "_mat" };
        material.SetTexture("_MainTex", texture);
        material.SetColor("_Color", Color.white);
        material.SetFloat("_Glossiness", .1f); material.SetFloat("_Metallic", 0f);
        return material;
    }

    private static Sprite Icon(string name, Color32 color, int size)
    {
        Sprite sprite = Sprite.Create(SolidTexture(name + "_icon", color, size), new Rect(0, 0, size, size), new Vector2(.5f, .5f));
        sprite.name = name;
        return sprite;
    }

    private static Texture2D SolidTexture(string name, Color color, int size)
    {
        Texture2D texture = new Texture2D(size, size, TextureFormat.RGBA32, false) { name = name };
        for (int y = 0; y < size; y++) for (int x = 0; x < size; x++) texture.SetPixel(x, y, color);
        texture.Apply();
        return texture;
    }

    /// <summary>A cube of the given edge length centred on the origin: 24 vertices with normals and uv.</summary>
    private static Mesh Cube(string name, float size)
    {
        Vector3[] normals = { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back };
        List<Vector3> vertices = new List<Vector3>(), vertexNormals = new List<Vector3>();
        List<Vector2> uv = new List<Vector2>();
        List<int> triangles = new List<int>();
        foreach (Vector3 n in normals)
        {
            Vector3 a = new Vector3(n.y, n.z, n.x), b = Vector3.Cross(n, a);
            int start = vertices.Count;
            foreach (Vector2 corner in new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) })
            {
                vertices.Add((n + a * (corner.x * 2 - 1) + b * (corner.y * 2 - 1)) * (size * .5f));
                vertexNormals.Add(n);
                uv.Add(corner);
            }
            triangles.AddRange(new[] { start, start + 2, start + 1, start, start + 3, start + 2 });
        }
        Mesh mesh = new Mesh { name = name, vertices = vertices.ToArray(), normals = vertexNormals.ToArray(), uv = uv.ToArray() };
        mesh.triangles = triangles.ToArray();
        return mesh;
    }
}
