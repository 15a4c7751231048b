// Replacement for Jotunn (namespaces Jotunn, Jotunn.Managers, Jotunn.Entities): a small working
// library with only the members the mod calls, written from those calls; not Jotunn's own code. It
// registers prefabs, items, recipes, status effects, pieces and translations straight into the game
// stand-in (ZNetScene, ObjectDB, the Hammer's PieceTable, Localization).
using System;
using System.Collections.Generic;
using UnityEngine;
using Jotunn.Entities;

namespace Jotunn
{
    public class Main { public const string ModGuid = "com.jotunn.jotunn"; }
}

namespace Jotunn.Entities
{
    public class CustomItem
    {
        public GameObject ItemPrefab { get; }
        public ItemDrop ItemDrop { get; }
        /// <summary>Clones the vanilla item basePrefabName into a template named name.</summary>
        public CustomItem(string name, string basePrefabName)
        {
            GameObject basePrefab = Jotunn.Managers.PrefabManager.Instance.GetPrefab(basePrefabName);
            if (!basePrefab) throw new ArgumentException("No base prefab " + basePrefabName);
            ItemPrefab = Jotunn.Managers.PrefabManager.Instance.CreateClonedPrefab(name, basePrefab);
            ItemDrop = ItemPrefab.GetComponent<ItemDrop>();
        }
    }

    public class CustomRecipe
    {
        public Recipe Recipe { get; }
        public CustomRecipe(Recipe recipe, bool fixReference, bool fixRequirementReferences) { Recipe = recipe; }
    }

    public class CustomStatusEffect
    {
        public StatusEffect StatusEffect { get; }
        public CustomStatusEffect(StatusEffect statusEffect, bool fixReference) { StatusEffect = statusEffect; }
    }

    public class CustomPiece
    {
        public GameObject PiecePrefab { get; }
        public string PieceTable { get; }
        public CustomPiece(GameObject piecePrefab, string pieceTable, bool fixReference) { PiecePrefab = piecePrefab; PieceTable = pieceTable; }
    }

    public class CustomLocalization
    {
        /// <summary>token is given without "$"; the game's Localize("$" + token) then gives translation in that language.</summary>
        public void AddTranslation(ref string language, ref string token, string translation) => Localization.instance.AddWord(language, token, translation);
    }
}

namespace Jotunn.Managers
{
    public class PrefabManager
    {
        public static PrefabManager Instance { get; } = new PrefabManager();
        /// <summary>Raised once the vanilla prefabs and ObjectDB exist.</summary>
        public static event Action OnVanillaPrefabsAvailable;
        /// <summary>The host's part: called once the game has created its vanilla prefabs.</summary>
        public static void RaiseVanillaPrefabsAvailable() => OnVanillaPrefabsAvailable?.Invoke();
        private readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private GameObject holder;

        /// <summary>Prefabs added through the managers first, then the game's; null when absent.</summary>
        public GameObject GetPrefab(string name)
        {
            if (prefabs.TryGetValue(name, out GameObject prefab) && prefab) return prefab;
            return ZNetScene.instance ? ZNetScene.instance.GetPrefab(name) : null;
        }

        /// <summary>A copy of baseObject named exactly name, kept out of the world under an inactive holder.</summary>
        public GameObject CreateClonedPrefab(string name, GameObject baseObject)
        {
            if (!holder) { holder = new GameObject("JotunnPrefabs"); holder.SetActive(false); }
            GameObject copy = UnityEngine.Object.Instantiate(baseObject, holder.transform);
            copy.name = name;
            copy.transform.localScale = Vector3.one;
            Register(copy);
            return copy;
        }

        internal void Register(GameObject prefab)
        {
            prefabs[prefab.name] = prefab;
            if (ZNetScene.instance && !ZNetScene.instance.m_prefabs.Contains(prefab)) ZNetScene.instance.m_prefabs.Add(prefab);
        }
    }

    public class ItemManager
    {
        public static ItemManager Instance { get; } = new ItemManager();
        private readonly Dictionary<string, CustomRecipe> recipes = new Dictionary<string, CustomRecipe>();

        public bool AddItem(CustomItem customItem)
        {
            GameObject prefab = customItem.ItemPrefab;
            if (ObjectDB.instance.m_items.Exists(x => x && x.name == prefab.name)) return false;
            ObjectDB.instance.m_items.Add(prefab);
            PrefabManager.Instance.Register(prefab);
            return true;
        }

        public bool AddRecipe(CustomRecipe customRecipe)
        {
            if (recipes.ContainsKey(customRecipe.Recipe.name)) return false;
            recipes.Add(customRecipe.Recipe.name, customRecipe);
            ObjectDB.instance.m_recipes.Add(customRecipe.Recipe);
            return true;
        }

        public CustomRecipe GetRecipe(string recipeName) => recipes.TryGetValue(recipeName, out CustomRecipe recipe) ? recipe : null;

        public bool AddStatusEffect(CustomStatusEffect customStatusEffect)
        {
            StatusEffect effect = customStatusEffect.StatusEffect;
            if (ObjectDB.instance.m_StatusEffects.Exists(x => x && x.name == effect.name)) return false;
            ObjectDB.instance.m_StatusEffects.Add(effect);
            return true;
        }
    }

    public class PieceManager
    {
        public static PieceManager Instance { get; } = new PieceManager();
        private readonly Dictionary<string, CustomPiece> pieces = new Dictionary<string, CustomPiece>();

        /// <summary>Adds the prefab to the build table of the tool item named by the piece (e.g. "Hammer").</summary>
        public bool AddPiece(CustomPiece customPiece)
        {
            GameObject prefab = customPiece.PiecePrefab;
            GameObject tool = ObjectDB.instance.GetItemPrefab(customPiece.PieceTable);
            if (pieces.ContainsKey(prefab.name) || !tool) return false;
            tool.GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces.m_pieces.Add(prefab);
            pieces.Add(prefab.name, customPiece);
            PrefabManager.Instance.Register(prefab);
            return true;
        }

        public CustomPiece GetPiece(string pieceName) => pieces.TryGetValue(pieceName, out CustomPiece piece) ? piece : null;
    }

    public class LocalizationManager
    {
        public static LocalizationManager Instance { get; } = new LocalizationManager();
        private readonly CustomLocalization localization = new CustomLocalization();
        public CustomLocalization GetLocalization() => localization;
    }
}
