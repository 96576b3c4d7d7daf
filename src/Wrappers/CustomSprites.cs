/*
 * Builds a Unity sprite for each image listed in SpriteResources.SpriteInfos whose embedded
 * resource exists in the running assembly, and stores it under its SpriteName in the static
 * Sprites dictionary. Each image's bytes are read from the resource stream and loaded into a
 * texture. The texture is then wrapped in a sprite covering the whole texture, using that image's
 * PixelsPerUnit.
 */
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
    public static class CustomSprites
    {
        public static void GenerateCustomSprites()
        {
            // A new dictionary is assigned on each call, so calling again rebuilds the sprites
            // instead of adding to the old set.
            Sprites = new Dictionary<SpriteName, UnityEngine.Sprite>();
            Assembly assembly = Assembly.GetExecutingAssembly();

            // The keys are copied to a list so the loop can index them while TryGetValue fetches
            // each entry's info.
            var imageNames = SpriteResources.SpriteInfos.Keys.ToList();
            for (int i = 0; i < imageNames.Count; i++)
            {
                SpriteResources.SpriteInfo info = null;
                if (SpriteResources.SpriteInfos.TryGetValue(imageNames[i], out info))
                {
                    var texture = new UnityEngine.Texture2D(2, 2, UnityEngine.TextureFormat.ARGB32, false);
                    using Stream stream = assembly.GetManifestResourceStream(info.ResourcePath);
                    // A missing embedded resource is logged and skipped, so that image has no
                    // sprite. Lookups into Sprites for it must handle the absent key.
                    if (stream == null)
                    {
                        PluginLog.Log.LogMessage("Failed to find texture at path: " + info.ResourcePath);
                        continue;
                    }
                    var buffer = Utils.ReadFully(stream);
                    ImageLoader.LoadImage(texture, buffer, false);
                    if (!Sprites.ContainsKey(imageNames[i]))
                    {
                        // The rainbow bar's pivot sits on its left edge, vertically centred, so
                        // scaling it horizontally grows it from a fixed left end. Every other
                        // sprite pivots on its centre.
                        if (imageNames[i] == SpriteName.TaskCompleteRainbowBar)
                        {
                            Sprites.Add(imageNames[i], UnityEngine.Sprite.Create(texture, new UnityEngine.Rect(0.0f, 0.0f, texture.width, texture.height), new UnityEngine.Vector2(0, 0.5f), info.PixelsPerUnit));
                        }
                        else
                        {
                            Sprites.Add(imageNames[i], UnityEngine.Sprite.Create(texture, new UnityEngine.Rect(0.0f, 0.0f, texture.width, texture.height), new UnityEngine.Vector2(0.5f, 0.5f), info.PixelsPerUnit));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Starts empty, so any lookup made before GenerateCustomSprites runs finds no sprites.
        /// </summary>
        public static Dictionary<SpriteName, UnityEngine.Sprite> Sprites = new Dictionary<SpriteName, UnityEngine.Sprite>();
    }
}
