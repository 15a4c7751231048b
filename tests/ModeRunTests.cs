/*
 * Starts the example program as a child dotnet process, one per test, and checks the files it
 * writes. Run gives each call a fresh temporary folder and passes 60 as the program's argument. It
 * points HEARTH_TABLE_SELFTEST_OUTPUT at the result file inside that folder and sets each named
 * switch to 1. If the result file is missing, the test fails with the captured output. The tests
 * then read the JSON result's ok flag and checks, and inspect the PNG, OBJ and JSON files the mode
 * produced.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace HearthTable.Tests;

/// <summary>
/// The self-test, export, audit and world-test modes, each a separate run of the example with its
/// switches, as the program runs: the mod keeps static state and quits the process.
/// </summary>
public class ModeRunTests
{
    private static string Run(string output, params string[] switches)
    {
        string folder = Path.Combine(Path.GetTempPath(), "hearth-table-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "HearthTable.Example.dll"));
        start.ArgumentList.Add("60");
        start.Environment["HEARTH_TABLE_SELFTEST_OUTPUT"] = Path.Combine(folder, output);
        foreach (string name in switches) start.Environment[name] = "1";
        using Process process = Process.Start(start);
        // Standard error is read asynchronously while standard output is read to the end, so a
        // full error pipe cannot stall the child while this side waits on output.
        var errors = process.StandardError.ReadToEndAsync();
        string log = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Assert.True(File.Exists(Path.Combine(folder, output)), log + errors.Result);
        return folder;
    }

    private static JObject Result(string file) => JObject.Parse(File.ReadAllText(file));

    private static void AssertPng(string file)
    {
        byte[] bytes = File.ReadAllBytes(file);
        // A PNG starts with an 8-byte signature, then the first chunk's 4-byte length and its type
        // IHDR at offset 12. The signature plus a full IHDR chunk is 8 + 25 = 33 bytes, hence the
        // length bound.
        Assert.True(bytes.Length > 33 && bytes.Take(8).SequenceEqual(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }) && bytes.Skip(12).Take(4).SequenceEqual("IHDR"u8.ToArray()), file);
    }

    [Fact]
    public void SelfTestPassesAndWritesItsAudits()
    {
        string folder = Run("selftest.json", "HEARTH_TABLE_SELFTEST");
        JObject result = Result(Path.Combine(folder, "selftest.json"));
        Assert.True((bool)result["ok"], result.ToString());
        // These are the same item and recipe counts that J01 asserts in-process.
        Assert.Contains(result["checks"], c => ((string)c).StartsWith("83 items, 76 recipes and"));
        // JToken.Parse throws on malformed JSON, which fails the test, so each audit must at least
        // parse.
        foreach (string file in new[] { "oven-native.json", "current-objectdb.json", "food-conversions.json", "biome-enum.json", "building-catalog.json", "station-extension-prefabs.json", "rested-native.json" })
            JToken.Parse(File.ReadAllText(Path.Combine(folder, file)));
        AssertPng(Path.Combine(folder, "hearty-hud-48px.png"));
        AssertPng(Path.Combine(folder, "rested-native.png"));
    }

    [Fact]
    public void RenderModeExportsModelsAndImages()
    {
        string folder = Run("selftest.json", "HEARTH_TABLE_SELFTEST", "HEARTH_TABLE_RENDER");
        Assert.True((bool)Result(Path.Combine(folder, "selftest.json"))["ok"]);
        string[] objects = Directory.GetFiles(Path.Combine(folder, "models"), "*.obj");
        Assert.Equal(86, objects.Length);
        foreach (string obj in objects)
        {
            string id = Path.GetFileNameWithoutExtension(obj);
            string[] lines = File.ReadAllLines(obj);
            string[] corners = lines.Where(l => l.StartsWith("v ")).ToArray();
            int vertices = corners.Length;
            // The regex takes the number before each slash, the vertex index in v/vt/vn faces, so
            // f 1/1/1 2/2/2 3/3/3 gives 1, 2, 3; OBJ indices start at 1.
            int[] indices = lines.Where(l => l.StartsWith("f ")).SelectMany(l => Regex.Matches(l, @"(\d+)/").Select(m => int.Parse(m.Groups[1].Value))).ToArray();
            Assert.True(vertices > 0 && indices.Length > 0 && indices.All(i => i >= 1 && i <= vertices), id);
            // No triangle is laid twice on the same corners.
            var triangles = lines.Where(l => l.StartsWith("f ")).Select(l => string.Join("|", Regex.Matches(l, @"(\d+)/").Select(m => corners[int.Parse(m.Groups[1].Value) - 1]))).ToList();
            Assert.True(triangles.Count == triangles.Distinct().Count(), id);
            Assert.True(File.Exists(Path.ChangeExtension(obj, ".mtl")), id);
            // Only HT_F_ models come with a shapes file, and each one of them must have one.
            Assert.Equal(id.StartsWith("HT_F_"), File.Exists(Path.Combine(folder, "models", id + "-shapes.json")));
            AssertPng(Path.Combine(folder, id + ".png"));
            AssertPng(Path.Combine(folder, "icons", id + ".png"));
        }
        AssertPng(Path.Combine(folder, "vanilla-sausages-reference.png"));
    }

    [Fact]
    public void VanillaArtAuditListsEachPrefab()
    {
        string folder = Run("selftest.json", "HEARTH_TABLE_SELFTEST", "HT_VANILLA_ART");
        Assert.True((bool)Result(Path.Combine(folder, "selftest.json"))["ok"]);
        string root = Path.Combine(folder, "vanilla-art-reference");
        JArray audit = JArray.Parse(File.ReadAllText(Path.Combine(root, "audit.json")));
        Assert.Equal(24, audit.Count);
        foreach (JToken record in audit)
        {
            string name = (string)record["prefab"];
            Assert.NotEmpty(record["meshes"]);
            Assert.NotEmpty(record["materials"]);
            // Records with an empty item have no icon or model image to check.
            if ((string)record["item"] == "") continue;
            AssertPng(Path.Combine(root, name + "-icon.png"));
            AssertPng(Path.Combine(root, name + "-model.png"));
        }
    }

    [Fact]
    public void WorldTestPassesItsChecks()
    {
        string folder = Run("world.json", "HEARTH_TABLE_WORLDTEST");
        JObject result = Result(Path.Combine(folder, "world.json"));
        Assert.True((bool)result["ok"], result.ToString());
        Assert.Equal(3, result["checks"].Count());
    }
}
