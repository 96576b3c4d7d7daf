/*
 * Checks that, once a lobby is up, string id 6000 resolves to CUSTOM and every SpriteName value
 * has a sprite in CustomSprites.
 */
using System;
using System.Linq;
using TownOfImpostors.Queues;
using TownOfImpostors.Wrappers;
using Xunit;

namespace TownOfImpostors.Tests
{
    public class StartTests
    {
        [Fact]
        public void LoadPatchesTheGameAndHudStartBuildsEverySprite()
        {
            Host.Lobby();

            string label = DestroyableSingleton<TranslationController>.Instance.GetStringWithDefault((StringNames)6000, "none", null);
            Assert.Equal("CUSTOM", label);
            // Looping over the enum means a new SpriteName without a sprite fails here and names
            // the missing value.
            foreach (SpriteName name in Enum.GetValues(typeof(SpriteName)))
                Assert.True(CustomSprites.Sprites.ContainsKey(name), name + " has no sprite");
        }
    }
}
