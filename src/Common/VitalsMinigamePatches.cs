/*
 * Attaches a Harmony postfix to VitalsMinigame.Begin, so code in its body runs right after each
 * vitals panel's Begin.
 */
using HarmonyLib;
using TownOfImpostors.Wrappers;
using UnityEngine;

namespace TownOfImpostors.Common
{
    internal class VitalsMinigamePatches
    {
        [HarmonyPatch(typeof(VitalsMinigame), nameof(VitalsMinigame.Begin))]
        public static class VitalsMinigameBeginPatch
        {
            public static void Postfix(VitalsMinigame __instance)
            {

            }
        }
    }
}
