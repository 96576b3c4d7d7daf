// Stand-in for the plug-in loader (BepInEx): constructs a plug-in, hands it its log and calls Load() once per process.
using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx.Logging;

namespace BepInEx.IL2CPP
{
    public static class PluginLoader
    {
        private static readonly Dictionary<Type, BasePlugin> loaded = new Dictionary<Type, BasePlugin>();

        public static T Load<T>() where T : BasePlugin, new()
        {
            lock (loaded)
            {
                if (loaded.TryGetValue(typeof(T), out var existing)) return (T)existing;
                var info = typeof(T).GetCustomAttribute<BepInPlugin>();
                var plugin = new T { Log = new ManualLogSource(info?.Name ?? typeof(T).Name) };
                loaded[typeof(T)] = plugin;
                plugin.Load();
                return plugin;
            }
        }
    }
}
