/*
 * Builds, on request, the table that gives each SpriteName its embedded resource path and scale.
 */
using System;
using System.Collections.Generic;

namespace TownOfImpostors.Queues
{
    /// <summary>
    /// Indexes the embedded sprite of each sprite key under "<root>.Resources.<member>.png".
    /// </summary>
    public static class SpriteResources
    {
        public class SpriteInfo
        {
            public string ResourcePath;
            public float PixelsPerUnit;
        }

        public static Dictionary<SpriteName, SpriteInfo> SpriteInfos = new Dictionary<SpriteName, SpriteInfo>();

        public static void SetTextureInformation()
        {
            // Replacing the dictionary lets repeated calls rebuild the table, where adding to the
            // old one would throw on duplicate keys.
            SpriteInfos = new Dictionary<SpriteName, SpriteInfo>();
            foreach (SpriteName imageName in Enum.GetValues(typeof(SpriteName)))
            {
                // For example, SpriteName.DECOY_SPRITE maps to
                // TownOfImpostors.Resources.DECOY_SPRITE.png, and every entry gets 100 pixels per
                // unit.
                SpriteInfos.Add(imageName, new SpriteInfo { ResourcePath = "TownOfImpostors.Resources." + imageName + ".png", PixelsPerUnit = 100f });
            }
        }
    }
}
