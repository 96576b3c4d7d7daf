/*
 * Declares a public static byte list, empty at start, and registers a Harmony postfix on
 * ShipStatus.AFELMHCCKCO that runs after that original method returns.
 */
using System.Collections.Generic;
using HarmonyLib;
using Hazel;
using UnityEngine;
using TownOfImpostors.Common;
using TownOfImpostors.Composer;
using TownOfImpostors.Queues;

namespace TownOfImpostors.Wrappers
{
    public static class ShipStatusHooks
    {
        public static List<byte> _FilterPredicate = new List<byte>();
        [HarmonyPatch(typeof(ShipStatus), nameof(ShipStatus.AFELMHCCKCO))]
        public static class ShipStatusAFELMHCCKCOPatch
        {
            public static void Postfix() {
            }
        }
    }
}
