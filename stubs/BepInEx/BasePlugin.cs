// Stand-in for the plug-in loader (BepInEx): the plug-in attribute and base class, config entries and the log.
using System;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
        public BepInPlugin(string guid, string name, string version) { GUID = guid; Name = name; Version = version; }
    }
}

namespace BepInEx.IL2CPP
{
    public abstract class BasePlugin
    {
        public BepInEx.Logging.ManualLogSource Log { get; internal set; }
        public abstract void Load();
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        public T Value { get; set; }
    }
}

namespace BepInEx.Logging
{
    /// <summary>A named log that writes each line to the console.</summary>
    public class ManualLogSource
    {
        public string SourceName { get; }
        public ManualLogSource(string sourceName) { SourceName = sourceName; }
        public void LogMessage(object data) => System.Console.WriteLine($"[Message:{SourceName}] {data}");
        public void LogWarning(object data) => System.Console.WriteLine($"[Warning:{SourceName}] {data}");
        public void LogError(object data) => System.Console.WriteLine($"[Error  :{SourceName}] {data}");
    }
}
