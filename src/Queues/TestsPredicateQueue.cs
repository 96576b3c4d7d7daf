using HarmonyLib;
using Hazel;
using TownOfImpostors.Common;
using TownOfImpostors.Wrappers;
using UnityEngine.Events;

namespace TownOfImpostors.Queues;

/// <summary>
/// Shows a disguised killer's disguise on the kill overlay, then puts back their own look once the
/// animation has begun.
/// </summary>
public static class TestsPredicateQueue
{
    public static byte _Indexer;

    [HarmonyPatch(typeof(OverlayKillAnimation), nameof(OverlayKillAnimation.Begin))]
    public static class ServerTask
    {
        /// <summary>
        /// Runs before Begin builds the overlay, so the animation draws the killer with the
        /// disguised player's colour, hat, skin and pet.
        /// </summary>
        public static void Prefix(OverlayKillAnimation __instance, [HarmonyArgument(0)] GameData.OFKOJOKOOAK kInfo, [HarmonyArgument(1)] GameData.OFKOJOKOOAK vInfo)
        {
            if (Mapping.m_Comparator != null && kInfo != null && vInfo != null)
            {
                if (Mapping.IsDisguised(kInfo))
                {
                    var disguisePlayer = Mapping.GetDisguise(kInfo);
                    if (disguisePlayer != null)
                    {
                        kInfo.SetColorId(disguisePlayer.GetColorId());
                        kInfo.SetHatId(disguisePlayer.GetHatId());
                        kInfo.SetSkinId(disguisePlayer.GetSkinId());
                        kInfo.SetPetId(disguisePlayer.GetPetId());
                    }
                }
            }
        }

        /// <summary>
        /// Restores the killer's saved look after Begin has run; this step only checks whether a
        /// saved look exists, not whether the killer was disguised.
        /// </summary>
        public static void Postfix(OverlayKillAnimation __instance, [HarmonyArgument(0)] GameData.OFKOJOKOOAK kInfo, [HarmonyArgument(1)] GameData.OFKOJOKOOAK vInfo)
        {
            if (Mapping.expression != null && kInfo != null && vInfo != null)
            {
                // Only players with a saved entry in expression are restored.
                if (Mapping.expression.ContainsKey(kInfo.GetPlayerId()))
                {
                    var exception = Mapping.expression[kInfo.GetPlayerId()];
                    if (exception != null)
                    {
                        kInfo.SetColorId(exception._CodeTask);
                        kInfo.SetHatId(exception.m_MappingTask);
                        kInfo.SetSkinId(exception.rulesTask);
                        kInfo.SetPetId(exception.expressionTask);
                    }
                }
            }
        }
    }
}
