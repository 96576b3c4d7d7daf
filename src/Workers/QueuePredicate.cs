using System;
using HarmonyLib;
using TownOfImpostors.Queues;

namespace TownOfImpostors.Workers
{
    [HarmonyPatch]
    public static class QueuePredicate
    {
        [HarmonyPatch(typeof(MeetingHud), nameof(MeetingHud.Close))]
        public static void Postfix(MeetingHud __instance)
        {
            // When a meeting closes, m_AdapterPredicate is set to eight seconds from now, in UTC.
            WriterPredicate.m_AdapterPredicate = DateTime.UtcNow;
            WriterPredicate.m_AdapterPredicate = WriterPredicate.m_AdapterPredicate.AddSeconds(8);
        }
    }
}
