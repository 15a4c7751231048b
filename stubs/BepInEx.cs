// Stand-in for the plug-in loader (BepInEx): a plain replacement written from the mod's calls, not the loader's code.
// The host adds a plug-in with GameObject.AddComponent<TPlugin>(); Logger is available from construction on,
// named after the class's BepInPlugin attribute (Name), and writes "[Info   :<name>] text" lines to Console.Out.
using System;
using System.Reflection;

namespace BepInEx
{
    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        private BepInEx.Logging.ManualLogSource m_logger;

        protected BepInEx.Logging.ManualLogSource Logger =>
            m_logger ??= new BepInEx.Logging.ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>()?.Name ?? GetType().Name);

        protected BaseUnityPlugin() { _ = Logger; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public System.Version Version { get; }

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = System.Version.TryParse(Version, out System.Version v) ? v : null;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BepInDependency : Attribute
    {
        public string DependencyGUID { get; }
        public System.Version MinimumVersion { get; }

        public BepInDependency(string DependencyGUID, string MinimumDependencyVersion)
        {
            this.DependencyGUID = DependencyGUID;
            MinimumVersion = System.Version.TryParse(MinimumDependencyVersion, out System.Version v) ? v : null;
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public string SourceName { get; }
        public ManualLogSource(string sourceName) { SourceName = sourceName; }
        public void LogInfo(object data) => Console.Out.WriteLine("[Info   :" + SourceName + "] " + data);
        public void LogError(object data) => Console.Out.WriteLine("[Error  :" + SourceName + "] " + data);
    }
}
