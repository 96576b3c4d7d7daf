using HarmonyLib;
using TownOfImpostors.Wrappers;
using UnityEngine;

namespace TownOfImpostors.Common
{
    internal class Rules
    {
        [HarmonyPatch(typeof(VitalsMinigame), nameof(VitalsMinigame.Begin))]
        public static class InvocationTask
        {
            /// <summary>
            /// Empty postfix: the vitals screen runs with no extra behaviour.
            /// </summary>
            public static void Postfix(VitalsMinigame __instance)
            {

            }
        }
    }
}
