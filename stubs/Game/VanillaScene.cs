// Stand-in for the game's vanilla content (global namespace): a plain replacement written from the mod's calls, not the
// game's own code. The scene side of GameWorld:
//   CreateGui() (called by CreateVanilla): a "Hud" (status-effect list root and an inactive slot template with a child
//     "Icon" (Image) and a child "Name" (TextMeshProUGUI)) and an "InventoryGui" (four requirement rows, each with
//     "res_icon" (Image), "res_name" and "res_amount" (TextMeshProUGUI)).
//   SpawnLocalPlayer(position): a woken "Player" object (ZNetView, then Player, whose Awake makes its SEMan with
//     m_character and m_nview), set as Player.m_localPlayer and returned.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameWorld
{
    public static Player SpawnLocalPlayer(Vector3 position)
    {
        GameObject go = new GameObject("Player");
        go.transform.position = position;
        go.AddComponent<ZNetView>();
        Player player = go.AddComponent<Player>();
        Player.m_localPlayer = player;
        return player;
    }

    private static void CreateGui()
    {
        GameObject hudObject = new GameObject("Hud", typeof(RectTransform));
        Hud hud = hudObject.AddComponent<Hud>();
        RectTransform list = UiChild(hudObject.transform, "StatusEffects");
        RectTransform slot = UiChild(list, "StatusEffectTemplate");
        slot.gameObject.SetActive(false);
        UiChild(slot, "Icon").gameObject.AddComponent<Image>();
        UiChild(slot, "Name").gameObject.AddComponent<TextMeshProUGUI>().fontSize = 14f;
        hud.m_statusEffectListRoot = list;
        hud.m_statusEffectTemplate = slot;

        GameObject guiObject = new GameObject("InventoryGui", typeof(RectTransform));
        InventoryGui gui = guiObject.AddComponent<InventoryGui>();
        RectTransform requirements = UiChild(guiObject.transform, "Requirements");
        gui.m_recipeRequirementList = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            RectTransform row = UiChild(requirements, "res_" + i);
            UiChild(row, "res_icon").gameObject.AddComponent<Image>();
            UiChild(row, "res_name").gameObject.AddComponent<TextMeshProUGUI>().fontSize = 16f;
            UiChild(row, "res_amount").gameObject.AddComponent<TextMeshProUGUI>().fontSize = 16f;
            gui.m_recipeRequirementList[i] = row;
        }
    }

    private static RectTransform UiChild(Transform parent, string name)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return (RectTransform)go.transform;
    }
}
