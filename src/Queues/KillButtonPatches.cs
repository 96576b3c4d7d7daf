/*
 * Intercepts the kill button so some local-player kills go through custom RPCs instead of the
 * game's own kill. When the button is ready, an impostor with a friendly-fire target (if the
 * option allows it) or a sheriff whose timer has run out gets the kill handled here, and the
 * original is skipped. Targets whose id marks them as decoys get a decoy-murder RPC.
 */
using HarmonyLib;
using TownOfImpostors.Workers;
using TownOfImpostors.Composer;
using TownOfImpostors.Common;

namespace TownOfImpostors.Queues
{
    [HarmonyPatch]
    public static class KillButtonPatches
    {
        [HarmonyPatch(typeof(KillButtonManager), nameof(KillButtonManager.PerformKill))]
        public static class KillButtonManagerPerformKillPatch
        {
            // ReSharper disable once InconsistentNaming
            public static bool Prefix(Il2CppSystem.Reflection.MethodBase __originalMethod, KillButtonManager __instance)
            {
                // Nothing here runs unless the local player has data and the HUD kill button
                // exists and is off cooldown; otherwise the original runs untouched.
                if (PlayerControl.LocalPlayer.PlayerDataNotNull() && (HudPatches.Hud?.KillButton != null && !HudPatches.Hud.KillButton.isCoolingDown))
                {
                    if (CustomGameOptions.GetBoolFromReference(OptionReference.ImpostorsCanKillEachOther) && PlayerControl.LocalPlayer.IsImpostor())
                    {
                        if (PlayerControlPatches.FriendlyFireTarget != null)
                        {
                            RpcHandler.RpcImpostorFriendlyFire();
                            // Returning false makes Harmony skip the original PerformKill, so only
                            // the RPC acts.
                            return false;
                        }
                    }

                    // Player ids at or above DecoyIdOffset are decoys; this branch does not
                    // return, so the original PerformKill still runs after it.
                    if (PlayerControl.LocalPlayer.IsImpostor() && (HudPatches.Hud?.KillButton != null && !HudPatches.Hud.KillButton.isCoolingDown) && HudPatches.Hud?.KillButton?.CurrentTarget?.PlayerId >= Wrappers.DecoyManager.DecoyIdOffset)
                    {
                        RpcHandler.RpcMurderDecoy(PlayerControl.LocalPlayer.PlayerId, HudPatches.Hud.KillButton.CurrentTarget.PlayerId);
                    }

                    if (CustomRoles.IsSheriff(PlayerControl.LocalPlayer.PlayerId) && Sheriff.SheriffKillTimer() <= 0f)
                    {
                        if (HudPatches.Hud?.KillButton?.CurrentTarget?.PlayerId >= Wrappers.DecoyManager.DecoyIdOffset)
                        {
                            RpcHandler.RpcMurderDecoy(PlayerControl.LocalPlayer.PlayerId, HudPatches.Hud.KillButton.CurrentTarget.PlayerId);
                        }
                        else if (Sheriff.Target != null)
                        {
                            RpcHandler.RpcSheriffKill();
                        }
                        // A sheriff whose timer is at or below zero always skips the original,
                        // even with no target at all.
                        return false;
                    }
                }
                return true;
            }
        }
    }
}
