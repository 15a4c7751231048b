using System.Globalization;
using Jotunn.Managers;
using UnityEngine;

namespace HearthTable.Example;

/// <summary>
/// Does the host's part in loading the plug-in, and no more: the game creates its vanilla content,
/// BepInEx adds the plug-in (so Awake runs), Jotunn announces the vanilla prefabs, the game spawns
/// the local player, and the engine runs frames until the plug-in quits or the time limit passes.
/// The tests boot the mod through the same calls.
/// </summary>
public static class Host
{
    public const float FrameSeconds = .02f;

    public static Player Boot()
    {
        GameWorld.CreateVanilla();
        new GameObject("BepInEx_Manager").AddComponent<Plugin>();
        PrefabManager.RaiseVanillaPrefabsAvailable();
        return GameWorld.SpawnLocalPlayer(Vector3.zero);
    }

    /// <summary>Runs frames for the given game seconds; true when the plug-in asked to quit.</summary>
    public static bool Run(float seconds)
    {
        for (float time = 0; time < seconds && !EngineHost.QuitRequested; time += FrameSeconds) EngineHost.Step(FrameSeconds);
        return EngineHost.QuitRequested;
    }

    /// <summary>Destroys the scene's objects, as the engine does on quit.</summary>
    public static void Quit() => EngineHost.Shutdown();
}

public static class Program
{
    /// <summary>Argument: the time limit in game seconds (default 5).</summary>
    public static void Main(string[] args)
    {
        Host.Boot();
        Host.Run(args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 5f);
        Host.Quit();
    }
}
