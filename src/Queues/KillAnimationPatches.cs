/*
 * Harmony patches around OverlayKillAnimation.Begin make the kill overlay show a disguised killer
 * in their disguise. The prefix copies the disguise player's color, hat, skin and pet onto the
 * killer's data just before Begin runs. The postfix then writes back the look saved in
 * Disguises.OriginalLooks, so the killer's data carries the disguise only while Begin runs.
 */
using HarmonyLib;
using Hazel;
using TownOfImpostors.Common;
using TownOfImpostors.Wrappers;
using UnityEngine.Events;

namespace TownOfImpostors.Queues;

public static class KillAnimationPatches
{
    public static byte _Indexer;

    [HarmonyPatch(typeof(OverlayKillAnimation), nameof(OverlayKillAnimation.Begin))]
    public static class OverlayKillAnimationBeginPatch
    {
        public static void Prefix(OverlayKillAnimation __instance, [HarmonyArgument(0)] GameData.OFKOJOKOOAK killerInfo, [HarmonyArgument(1)] GameData.OFKOJOKOOAK victimInfo)
        {
            // The prefix does nothing unless a disguise table exists and both killer and victim
            // data are given; the victim is not used otherwise.
            if (Disguises.DisguisedAs != null && killerInfo != null && victimInfo != null)
            {
                if (Disguises.IsDisguised(killerInfo))
                {
                    var disguisePlayer = Disguises.GetDisguise(killerInfo);
                    if (disguisePlayer != null)
                    {
                        killerInfo.SetColorId(disguisePlayer.GetColorId());
                        killerInfo.SetHatId(disguisePlayer.GetHatId());
                        killerInfo.SetSkinId(disguisePlayer.GetSkinId());
                        killerInfo.SetPetId(disguisePlayer.GetPetId());
                    }
                }
            }
        }

        public static void Postfix(OverlayKillAnimation __instance, [HarmonyArgument(0)] GameData.OFKOJOKOOAK killerInfo, [HarmonyArgument(1)] GameData.OFKOJOKOOAK victimInfo)
        {
            // The postfix restores the saved look whenever an entry exists, whether or not the
            // prefix changed anything.
            if (Disguises.OriginalLooks != null && killerInfo != null && victimInfo != null)
            {
                // Only players with a saved entry in OriginalLooks are restored.
                if (Disguises.OriginalLooks.ContainsKey(killerInfo.GetPlayerId()))
                {
                    var savedLook = Disguises.OriginalLooks[killerInfo.GetPlayerId()];
                    if (savedLook != null)
                    {
                        killerInfo.SetColorId(savedLook.ColorId);
                        killerInfo.SetHatId(savedLook.HatId);
                        killerInfo.SetSkinId(savedLook.SkinId);
                        killerInfo.SetPetId(savedLook.PetId);
                    }
                }
            }
        }
    }
}
