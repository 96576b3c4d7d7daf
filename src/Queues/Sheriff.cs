/*
 * Keeps the sheriff's current target, last kill time and kill-button sprite, and turns the time
 * since the last kill into the number of cooldown seconds left.
 */
using System;
using UnityEngine;
using TownOfImpostors.Common;
using TownOfImpostors.Wrappers;

namespace TownOfImpostors.Queues
{
    public static class Sheriff
    {
        public static PlayerControl Target;
        /// <summary>
        /// Until it is set, this holds DateTime's default value, so SheriffKillTimer reports 0.
        /// </summary>
        public static DateTime LastKillTime;

        public static Sprite KillButtonSprite;

        public static void CreateKillButtonSprite()
        {
            KillButtonSprite = CustomSprites.Sprites[SpriteName.m_MapThread];
        }

        /// <summary>
        /// Returns the cooldown left, never below 0. With a 30-second option and 12.5 seconds since
        /// LastKillTime, 30000 - 12500 = 17500 ms, which gives 17.5.
        /// </summary>
        public static float SheriffKillTimer()
        {
            TimeSpan elapsed = DateTime.UtcNow - Sheriff.LastKillTime;

            float cooldownMs = TownOfImpostors.Workers.CustomGameOptions.GetValueFromReference(OptionReference.SheriffKillCooldown) * 1000;

            if (cooldownMs - (float)elapsed.TotalMilliseconds < 0)
            {
                return 0;
            }
            else
            {
                return (cooldownMs - (float)elapsed.TotalMilliseconds) / 1000;
            }
        }

        /// <summary>
        /// Only the target is cleared; LastKillTime and the sprite keep their values.
        /// </summary>
        public static void Reset()
        {
            Sheriff.Target = null;
        }
    }
}
