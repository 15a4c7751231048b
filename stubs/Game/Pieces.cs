// Stand-in for the game (global namespace): a plain replacement written from the mod's calls, not the game's code.
// Build pieces, the build-piece table and the by-usage build list.
// Caller-driven behaviour:
//   Piece: a woken Piece (placed in the world) is kept in a static list (Awake adds, OnDestroy removes);
//          Piece.GetAllPiecesInRadius(point, radius, list) appends the active ones within radius.
//   PieceTable.UpdateAvailable(Player player): rebuilds m_availablePieces from m_pieces, in list order.
//   ByUsagePieceList.GetAvailablePiecesWithTag(table, usage, list): fills list (cleared first) with the
//          table's pieces whose m_usage equals usage (null or "" = every piece), in m_pieces order.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Piece : MonoBehaviour
{
    public enum PieceCategory { Misc, Crafting, BuildingWorkbench, BuildingStonecutter }

    [Serializable]
    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount = 1;
        public int m_amountPerLevel = 1;
        public bool m_recover = true;
    }

    private static readonly List<Piece> s_allPieces = new List<Piece>();

    public string m_name = "";
    public string m_description = "";
    public Sprite m_icon;
    public PieceCategory m_category;
    public string m_usage = "";
    public Requirement[] m_resources = new Requirement[0];
    public int m_comfort;
    public bool m_isUpgrade;
    public float m_spaceRequirement;
    public CraftingStation m_craftingStation;
    public bool m_groundOnly, m_groundPiece, m_notOnFloor, m_notOnTiltingSurface, m_inCeilingOnly, m_noClipping;
    public bool m_canRotate = true;
    /// <summary>Set by SetInvalidPlacementHeightlight (shows on the placement ghost).</summary>
    public bool m_invalidPlacementHighlight;

    private void Awake() { if (!s_allPieces.Contains(this)) s_allPieces.Add(this); }
    private void OnDestroy() => s_allPieces.Remove(this);

    public void SetInvalidPlacementHeightlight(bool enabled) => m_invalidPlacementHighlight = enabled;

    public static void GetAllPiecesInRadius(Vector3 p, float radius, List<Piece> pieces)
    {
        foreach (Piece piece in s_allPieces)
            if (piece && piece.gameObject.activeInHierarchy && Vector3.Distance(piece.transform.position, p) <= radius) pieces.Add(piece);
    }
}

public class PieceTable : MonoBehaviour
{
    public List<GameObject> m_pieces = new List<GameObject>();
    /// <summary>The build menu as UpdateAvailable last built it.</summary>
    public List<Piece> m_availablePieces = new List<Piece>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateAvailable(Player player)
    {
        m_availablePieces.Clear();
        foreach (GameObject prefab in m_pieces)
        {
            Piece piece = prefab ? prefab.GetComponent<Piece>() : null;
            if (piece) m_availablePieces.Add(piece);
        }
    }
}

public class ByUsagePieceList
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void GetAvailablePiecesWithTag(PieceTable table, string usage, List<Piece> pieces)
    {
        pieces.Clear();
        if (!table) return;
        foreach (GameObject prefab in table.m_pieces)
        {
            Piece piece = prefab ? prefab.GetComponent<Piece>() : null;
            if (piece && (string.IsNullOrEmpty(usage) || piece.m_usage == usage)) pieces.Add(piece);
        }
    }
}
