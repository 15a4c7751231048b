/*
 * Keeps the name label of a crafting requirement slot on one line when the requirement is a mod
 * material whose shared name starts with $HT_M_, shrinking the text and then cutting it off with
 * an ellipsis. The label's own layout is saved the first time this happens and is put back when
 * the same slot later shows any other requirement.
 */
using HarmonyLib;
using Jotunn.Managers;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Reflection.Emit;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace HearthTable;

[HarmonyPatch(typeof(InventoryGui),nameof(InventoryGui.SetupRequirement))]
static class RequirementLabels {
    private sealed class Layout { internal bool auto; internal TextWrappingModes wrapping; internal float size,min,max; internal TextOverflowModes overflow; }
    /// <summary>
    /// Keyed weakly by label, so saved layouts go away along with their labels.
    /// </summary>
    private static readonly ConditionalWeakTable<TMP_Text,Layout> Original=new();

    [HarmonyPriority(Priority.Last)]
    private static void Postfix(Transform __0,Piece.Requirement __1) {
        Transform name=__0.Find("res_name");if(!name)return;
        var label=name.GetComponent<TMP_Text>();if(!label)return;
        bool modMaterial=__1!=null&&__1.m_resItem&&__1.m_resItem.m_itemData.m_shared.m_name.StartsWith("$HT_M_");
        if(!modMaterial) {
            if(Original.TryGetValue(label,out Layout o)) {
                label.enableAutoSizing=o.auto;label.textWrappingMode=o.wrapping;label.overflowMode=o.overflow;
                label.fontSizeMin=o.min;label.fontSizeMax=o.max;label.fontSize=o.size;Original.Remove(label);
            }
            return;
        }
        if(!Original.TryGetValue(label,out Layout current)) {
            current=new(){auto=label.enableAutoSizing,wrapping=label.textWrappingMode,overflow=label.overflowMode,
                size=label.fontSize,min=label.fontSizeMin,max=label.fontSizeMax};Original.Add(label,current);
        }
        label.textWrappingMode=TextWrappingModes.NoWrap;label.enableAutoSizing=true;
        // Autosizing may only shrink the text: a 14-point label ranges from 8 to 14, while a label
        // already under 8 points keeps its size.
        label.fontSizeMax=current.size;label.fontSizeMin=Mathf.Min(current.size,8f);
        label.overflowMode=TextOverflowModes.Ellipsis;
    }
}
