using System;
using System.Collections.Generic;
using System.IO;
using HarmonyLib;
using Newtonsoft.Json;
using UnityEngine;

namespace HearthTable;

/// <summary>
/// The world test (HEARTH_TABLE_WORLDTEST=1): places a cauldron, the vanilla butcher table and the
/// three accessories in the running world as the game places pieces, so that the extensions attach
/// themselves, checks the level exclusion, the accessories' reach and the connection cleanup, writes
/// the result to HEARTH_TABLE_SELFTEST_OUTPUT and quits.
/// </summary>
internal sealed class WorldRegression : MonoBehaviour
{
    private void Start()
    {
        List<string> checks = new List<string>();
        object result;
        try
        {
            Vector3 origin = new Vector3(0, 0, 20);
            CraftingStation station = Place("piece_cauldron", origin).GetComponent<CraftingStation>();
            Place("cauldron_ext3_butchertable", origin + new Vector3(2, 0, 0));
            GameObject strainer = Place("HT_A_Strainer", origin + new Vector3(0, 0, 1.5f));
            Place("HT_A_Ferment", origin + new Vector3(-3, 0, 0));
            Place("HT_A_Cool", origin + new Vector3(0, 0, -3.5f));
            var attached = (List<StationExtension>)AccessTools.Field(typeof(CraftingStation), "m_attachedExtensions").GetValue(station);
            // The butcher table raises the level from 1 to 2; the three accessories are attached
            // but count for nothing.
            if (attached.Count != 4 || station.GetLevel(true) != 2) throw new Exception("AccessoryLevelExclusion: level " + station.GetLevel(true) + " with " + attached.Count + " attached");
            checks.Add("Cauldron level 2 counts the butcher table and none of the 3 attached accessories");
            if (!Kitchen.Near(station).SetEquals(new[] { "Strainer", "Ferment", "Cool" })) throw new Exception("Accessories in reach not seen");
            // At 2.5 m the Strainer is past its 2 m reach, while the others still count at 3-3.5 m.
            strainer.transform.position = origin + new Vector3(0, 0, 2.5f);
            if (!Kitchen.Near(station).SetEquals(new[] { "Ferment", "Cool" })) throw new Exception("Strainer reach not 2 m");
            checks.Add("Kitchen.Near sees Strainer within 2 m, Ferment and Cool within 4 m");
            Destroy(strainer);
            if (attached.Count != 3 || attached.Exists(x => !x) || station.GetLevel(true) != 2) throw new Exception("AccessoryConnectionCleanup: " + attached.Count + " attached");
            checks.Add("Destroyed accessory dropped from the station's attached extensions; level unchanged");
            result = new { ok = true, checks };
            Plugin.DiagnosticLog.LogInfo("HEARTH TABLE WORLD TEST PASS");
        }
        catch (Exception exception)
        {
            result = new { ok = false, checks, error = exception.ToString() };
            Plugin.DiagnosticLog.LogError(exception);
        }
        File.WriteAllText(Environment.GetEnvironmentVariable("HEARTH_TABLE_SELFTEST_OUTPUT"), JsonConvert.SerializeObject(result, Formatting.Indented));
        Application.Quit();
    }

    private static GameObject Place(string prefab, Vector3 position) => Instantiate(Plugin.Prefab(prefab), position, Quaternion.identity);
}
