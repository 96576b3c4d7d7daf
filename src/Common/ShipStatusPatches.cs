/*
 * Harmony patches on ShipStatus turn its start and destroy into the GameEvents start and end
 * events and bend the game's end checks around the Arsonist and Lovers roles. When the
 * GameContinuesWithArsonist option is on and the Arsonist is alive and connected, the death check
 * reports no game over and the end-check postfix skips the lovers win. The end-game prefix blocks
 * vote, kill and disconnect endings until every other player is dead or disconnected, then marks
 * the Arsonist impostor and sets ArsonistWon. A further prefix sets the light radius during
 * meetings and for dead non-impostors.
 */
using HarmonyLib;
using Hazel;
using TownOfImpostors.Composer;
using TownOfImpostors.Queues;
using TownOfImpostors.Workers;
using TownOfImpostors.Wrappers;
using GameOverReason = JBJHCLOILBF;

namespace TownOfImpostors.Common
{
    [HarmonyPatch]
    public static class ShipStatusPatches
    {
        [HarmonyPatch(typeof(ShipStatus), nameof(ShipStatus.Start))]
        public static class ShipStatusStartPatch
        {
            /// <summary>
            /// Load registers the handlers before PatchAll, so OnGameStart is never null when this
            /// postfix runs.
            /// </summary>
            public static void Postfix()
            {
                // Game Start / Intro Start
                GameEvents.OnGameStart.Invoke();
            }
        }

        [HarmonyPatch(typeof(ShipStatus), nameof(ShipStatus.OnDestroy))]
        public static class ShipStatusOnDestroyPatch
        {
            /// <summary>
            /// As a prefix it fires before the original OnDestroy runs, so the end handlers reset
            /// state while the ship object still exists.
            /// </summary>
            public static void Prefix()
            {
                // Game End
                GameEvents.OnGameEnd.Invoke();
            }
        }

        [HarmonyPatch(typeof(ShipStatus), nameof(ShipStatus.NBEBPPBCGLJ))]
        public static class ShipStatusEndCheckPatch
        {
            public static void Postfix()
            {
                // A living, connected Arsonist under this option ends the postfix early, so no
                // lovers win is set up while the Arsonist can still play on.
                if (CustomGameOptions.GetBoolFromReference(OptionReference.GameContinuesWithArsonist))
                {
                    if (ArsonistState.Arsonist.PlayerDataNotNull())
                    {
                        if (!ArsonistState.Arsonist.IsDead() && !ArsonistState.Arsonist.IsDisconnected())
                        {
                            return;
                        }
                    }
                }

                // Counts players who have a record, are connected and are not dead; with five
                // players of whom two died, aliveCount is 3 and the lovers branch below can run.
                int aliveCount = 0;
                for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                {
                    if (
                        PlayerControl.AllPlayerControls[i].PlayerDataNotNull() &&
                        !PlayerControl.AllPlayerControls[i].IsDisconnected() &&
                        !PlayerControl.AllPlayerControls[i].IsDead()
                    )
                    {
                        aliveCount++;
                    }
                }

                // ArsonistState.ArsonistWon is set once the Arsonist has been flagged as impostor to win,
                // which blocks the lovers win from then on.
                if (aliveCount <= 3 && !ArsonistState.ArsonistWon && LoversManager.LoversWin)
                {
                    LoversManager.SetupLoverWin();
                }
            }
        }

        [HarmonyPatch(typeof(ShipStatus), nameof(ShipStatus.PBKIGLMJEDH))]
        public static class ShipStatusEndGamePatch
        {
            /// <summary>
            /// Returning false skips the original end-game call, keeping the match going; returning
            /// true lets it end with the given reason.
            /// </summary>
            public static bool Prefix([HarmonyArgument(0)] GameOverReason endReason)
            {
                // Win conditions are checked on every end request, before the reason is looked at.
                Utils.CheckWinConditions();

                if (endReason == GameOverReason.ImpostorByVote || endReason == GameOverReason.HumansByVote || endReason == GameOverReason.HumansDisconnect || endReason == GameOverReason.ImpostorDisconnect || endReason == GameOverReason.ImpostorByKill)
                {
                    if (CustomGameOptions.GetBoolFromReference(OptionReference.GameContinuesWithArsonist))
                    {
                        if (ArsonistState.Arsonist.PlayerDataNotNull())
                        {
                            if (!ArsonistState.Arsonist.IsDead() && !ArsonistState.Arsonist.IsDisconnected())
                            {
                                // Any living, connected player who is not the Arsonist blocks the
                                // ending: with the Arsonist and one crewmate left, the loop
                                // returns false at the crewmate.
                                for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                                {
                                    if (!CustomRoles.IsArsonist(PlayerControl.AllPlayerControls[i].PlayerId) && !PlayerControl.AllPlayerControls[i].IsDisconnected() && !PlayerControl.AllPlayerControls[i].IsDead())
                                    {
                                        return false;
                                    }
                                }

                                // Reached only when the Arsonist is the last one standing; the
                                // impostor flag is set before returning true, so the original
                                // end-game call runs with that flag in place.
                                ArsonistState.Arsonist.SetImpostor(true);
                                ArsonistState.ArsonistWon = true;
                            }
                        }
                    }
                }

                return true;
            }
        }

        [HarmonyPatch(typeof(ShipStatus), nameof(ShipStatus.IsGameOverDueToDeath))]
        public static class IsGameOverDueToDeathPatch
        {
            /// <summary>
            /// Forcing __result to false and returning false means no death-based game over while
            /// the Arsonist lives under this option; otherwise the original calculation decides.
            /// </summary>
            public static bool Prefix(ref bool __result)
            {
                Utils.CheckWinConditions();
                if (CustomGameOptions.GetBoolFromReference(OptionReference.GameContinuesWithArsonist))
                {
                    if (ArsonistState.Arsonist.PlayerDataNotNull())
                    {
                        if (!ArsonistState.Arsonist.IsDead() && !ArsonistState.Arsonist.IsDisconnected())
                        {
                            __result = false;
                            return false;
                        }
                    }
                }
                
                return true;
            }
        }

        [HarmonyPatch(typeof(ShipStatus), nameof(ShipStatus.CalculateLightRadius))]
        public static class CalculateLightRadiusPatch
        {
            public static bool Prefix(ref float __result)
            {
                // An open meeting puts the radius at 0 before any other rule is considered.
                if (MeetingHud.Instance != null)
                {
                    __result = 0f;
                    return false;
                }

                if (CustomGameOptions.GetBoolFromReference(OptionReference.GhostsUseCrewmateVision))
                {
                    if (PlayerControl.LocalPlayer.PlayerDataNotNull() && PlayerControl.LocalPlayer.IsDead() && !PlayerControl.LocalPlayer.IsImpostor())
                    {
                        // Dead non-impostors get five times the OJCJDCMDKKC game option, so a
                        // value of 1.5 gives a radius of 7.5; other players fall through to the
                        // original calculation.
                        __result = 5f * PlayerControl.GameOptions.OJCJDCMDKKC;
                        return false;
                    }
                }

                return true;
            }
        }
    }
}
