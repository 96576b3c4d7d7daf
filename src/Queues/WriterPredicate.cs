using System;
using UnityEngine;
using TownOfImpostors.Common;
using TownOfImpostors.Wrappers;

namespace TownOfImpostors.Queues
{
    /// <summary>
    /// Sheriff kill cooldown timing and the kill button sprite.
    /// </summary>
    public static class WriterPredicate
    {
        public static PlayerControl _HelperPredicate;
        public static DateTime m_AdapterPredicate;

        public static Sprite testPredicate;

        public static void CreateKillButtonSprite()
        {
            testPredicate = Visitor.state[Thread.m_MapThread];
        }

        /// <summary>
        /// Seconds left on the cooldown, never below 0. With a 30 s cooldown and the last kill 12.5
        /// s ago, this returns 17.5. An unset time is DateTime.MinValue, which gives 0.
        /// </summary>
        public static float SheriffKillTimer()
        {
            TimeSpan timeSpan = DateTime.UtcNow - WriterPredicate.m_AdapterPredicate;

            float num = TownOfImpostors.Workers.EventPredicateWorker.GetValueFromReference(LcidList.SheriffKillCooldown) * 1000;

            if (num - (float)timeSpan.TotalMilliseconds < 0)
            {
                return 0;
            }
            else
            {
                return (num - (float)timeSpan.TotalMilliseconds) / 1000;
            }
        }

        /// <summary>
        /// Only the player reference is cleared. The kill time and the sprite stay.
        /// </summary>
        public static void Reset()
        {
            WriterPredicate._HelperPredicate = null;
        }
    }
}
