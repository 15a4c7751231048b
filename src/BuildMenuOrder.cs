/*
 * Moves each piece named in Order so it sits directly after the cauldron piece, in Order's
 * sequence. This happens before PieceTable.UpdateAvailable, on the table's own list, and again
 * after ByUsagePieceList.GetAvailablePiecesWithTag, on the returned list. Only the first pass also
 * copies the cauldron's category and usage.
 */
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;

namespace HearthTable
{
    [HarmonyPatch(typeof(PieceTable), "UpdateAvailable")]
    static class BuildMenuOrder
    {
        internal static readonly string[] Order = { "HT_A_Strainer", "HT_A_Ferment", "HT_A_Cool" };

        [HarmonyPriority(Priority.Last)]
        static void Prefix(PieceTable __instance)
        {
            Arrange(__instance.m_pieces);
        }

        internal static void Arrange(List<GameObject> pieces)
        {
            GameObject cauldron = pieces.FirstOrDefault(p => p && p.name == "piece_cauldron");
            if (!cauldron) return;
            // Names with no matching piece are dropped, so ours holds only the pieces found, still
            // in Order's sequence.
            GameObject[] ours = Order.Select(id => pieces.FirstOrDefault(p => p && p.name == id)).Where(p => p).ToArray();
            foreach (GameObject p in ours)
            {
                var piece = p.GetComponent<Piece>();
                piece.m_category = cauldron.GetComponent<Piece>().m_category;
                piece.m_usage = cauldron.GetComponent<Piece>().m_usage;
            }
            // Removing these pieces first, and only then finding the cauldron's index, keeps the
            // insertion point right even when one of them stood before the cauldron.
            foreach (GameObject p in ours) pieces.RemoveAll(x => x == p);
            pieces.InsertRange(pieces.IndexOf(cauldron) + 1, ours);
        }

    }

    [HarmonyPatch(typeof(ByUsagePieceList), "GetAvailablePiecesWithTag")]
    static class UsageMenuOrder
    {
        [HarmonyPriority(Priority.Last)]
        static void Postfix(IList<Piece> __2)
        {
            Arrange(__2);
        }

        internal static void Arrange(IList<Piece> pieces)
        {
            Piece cauldron = pieces.FirstOrDefault(p => p && p.name == "piece_cauldron");
            if (!cauldron) return;
            Piece[] ours = BuildMenuOrder.Order.Select(id => pieces.FirstOrDefault(p => p && p.name == id)).Where(p => p).ToArray();
            foreach (Piece p in ours) while (pieces.Remove(p)) { }
            int at = pieces.IndexOf(cauldron) + 1;
            foreach (Piece p in ours) pieces.Insert(at++, p);
        }
    }
}
