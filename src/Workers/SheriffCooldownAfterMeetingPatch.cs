using System;
using HarmonyLib;
using TownOfImpostors.Queues;

namespace TownOfImpostors.Workers
{
    [HarmonyPatch]
    public static class SheriffCooldownAfterMeetingPatch
    {
        [HarmonyPatch(typeof(MeetingHud), nameof(MeetingHud.Close))]
        public static void Postfix(MeetingHud __instance)
        {
            // When a meeting closes, LastKillTime is set to eight seconds from now, in UTC.
            Sheriff.LastKillTime = DateTime.UtcNow;
            Sheriff.LastKillTime = Sheriff.LastKillTime.AddSeconds(8);
        }
    }
}
