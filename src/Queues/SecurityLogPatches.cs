/*
 * Harmony prefix and postfix around SecurityLogGame.Update swap each player's displayed name for
 * its role-free form while the update runs, then put the saved name back. The prefix fills
 * SavedNames keyed by player id and the postfix reads it, so the two work as a pair around the
 * same update.
 */
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;
using TownOfImpostors.Common;

namespace TownOfImpostors.Queues
{
    public static class SecurityLogPatches
    {
        [HarmonyPatch(typeof(SecurityLogGame), nameof(SecurityLogGame.Update))]
        public static class SecurityLogGameUpdatePatch
        {
            public static Dictionary<byte, string> SavedNames = new Dictionary<byte, string>();
            public static void Prefix()
            {
                // Cleared on each call because Dictionary.Add throws on a key still present from
                // the previous update.
                SavedNames.Clear();
                for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                {
                    if (PlayerExtensions.PlayerDataNotNull(PlayerControl.AllPlayerControls[i]))
                    {
                        // The current name is saved before it is overwritten, so the postfix
                        // restores exactly what was shown, role text included.
                        SavedNames.Add(PlayerControl.AllPlayerControls[i].PlayerId, PlayerExtensions.GetPlayerName(PlayerControl.AllPlayerControls[i]));
                        PlayerExtensions.SetPlayerName(PlayerControl.AllPlayerControls[i], PlayerExtensions.GetPlayerNameWithoutRole(PlayerControl.AllPlayerControls[i]));
                    }
                }
            }
            public static void Postfix()
            {
                for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                {
                    // A player that the prefix skipped for null data has no entry here, and is
                    // skipped again.
                    if (PlayerExtensions.PlayerDataNotNull(PlayerControl.AllPlayerControls[i]))
                    {
                        PlayerExtensions.SetPlayerName(PlayerControl.AllPlayerControls[i], SavedNames[PlayerControl.AllPlayerControls[i].PlayerId]);
                    }
                }
            }
        }
    }
}
