using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;
using TownOfImpostors.Queues;
using TownOfImpostors.Workers;
using TownOfImpostors.Composer;
using TownOfImpostors.Common;

namespace TownOfImpostors.Wrappers
{
    public static class Visitor
    {
        /// <summary>
        /// A fresh dictionary is made on each call, so sprites from an earlier call are dropped
        /// rather than merged.
        /// </summary>
        public static void GenerateCustomSprites()
        {
            state = new Dictionary<Thread, UnityEngine.Sprite>();
            Assembly assembly = Assembly.GetExecutingAssembly();

            var imageNames = Observer.m_Descriptor.Keys.ToList();
            for (int i = 0; i < imageNames.Count; i++)
            {
                Observer.TestTask info = null;
                if (Observer.m_Descriptor.TryGetValue(imageNames[i], out info))
                {
                    // The 2x2 size is only a placeholder. Loading the image data resizes the
                    // texture to the embedded image's real size.
                    var texture = new UnityEngine.Texture2D(2, 2, UnityEngine.TextureFormat.ARGB32, false);
                    using Stream stream = assembly.GetManifestResourceStream(info.utilsTask);
                    // A missing embedded resource is logged and skipped, so that image has no
                    // sprite. Lookups into Sprites for it must handle the absent key.
                    if (stream == null)
                    {
                        ProccesorPredicate.m_ListenerPredicate.LogMessage("Failed to find texture at path: " + info.utilsTask);
                        continue;
                    }
                    var buffer = IssuerTask.ReadFully(stream);
                    SchemaPredicateQueue.LoadImage(texture, buffer, false);
                    if (!state.ContainsKey(imageNames[i]))
                    {
                        // Only this image is pivoted at its left edge, at mid-height. A scaled bar
                        // then grows rightward from a fixed start while every other sprite stays
                        // centered.
                        if (imageNames[i] == Thread.TaskCompleteRainbowBar)
                        {
                            state.Add(imageNames[i], UnityEngine.Sprite.Create(texture, new UnityEngine.Rect(0.0f, 0.0f, texture.width, texture.height), new UnityEngine.Vector2(0, 0.5f), info.m_ProductTask));
                        }
                        else
                        {
                            state.Add(imageNames[i], UnityEngine.Sprite.Create(texture, new UnityEngine.Rect(0.0f, 0.0f, texture.width, texture.height), new UnityEngine.Vector2(0.5f, 0.5f), info.m_ProductTask));
                        }
                    }
                }
            }
        }
        public static Dictionary<Thread, UnityEngine.Sprite> state = new Dictionary<Thread, UnityEngine.Sprite>();
    }
}
