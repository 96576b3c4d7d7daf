/*
 * Runs the mod's per-frame HUD logic. On HudManager.Start it stores the HUD, then builds custom
 * sprites and buttons. Once the local player has data, each HudManager.Update ticks delayed
 * actions and role systems, applies option-driven HUD changes, and runs the custom buttons, body
 * dragging, revive and detective updates. Finally it finds the nearest living player within kill
 * distance, derives the impostor friendly-fire target from that player, and for the sheriff
 * repurposes the kill button with that target, the sheriff sprite and the sheriff cooldown.
 * DelayedActions is a public shared queue, keyed by int, that drains only during Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using TownOfImpostors.Common;
using TownOfImpostors.Composer;
using TownOfImpostors.Queues;
using TownOfImpostors.Wrappers;
using UnityEngine;

namespace TownOfImpostors.Workers
{
    [HarmonyPatch]
    public static class HudPatches
    {
        /// <summary>
        /// A pending action. TimeLeft is the seconds left, and Callback runs once
        /// that reaches zero or below.
        /// </summary>
        public class DelayedAction
        {
            public float TimeLeft;
            public Action Callback;
        }
        /// <summary>
        /// Entries are removed once their callback has run. Their timers advance only when
        /// HudManager.Update calls CheckDelayedActions.
        /// </summary>
        public static Dictionary<int, DelayedAction> DelayedActions = new Dictionary<int, DelayedAction>();

        public static void CheckDelayedActions()
        {
            // The keys are copied to a list so entries can be removed inside the loop without
            // disturbing enumeration of the dictionary.
            List<int> keys = DelayedActions.Keys.ToList();
            for (int i = 0; i < keys.Count; i++)
            {
                DelayedAction delayedAction = DelayedActions[keys[i]];
                // For example, TimeLeft 0.05 at a deltaTime of 0.016 goes 0.034, 0.018, 0.002,
                // then -0.014, so the callback fires on the fourth frame.
                delayedAction.TimeLeft -= Time.deltaTime;

                if (delayedAction.TimeLeft <= 0f)
                {
                    // The callback runs before its entry is removed.
                    delayedAction.Callback();
                    DelayedActions.Remove(keys[i]);
                }
            }
        }

        [HarmonyPatch(typeof(HudManager), nameof(HudManager.Start))]
        public static class HudStartPatch
        {
            public static void Postfix(HudManager __instance)
            {
                Hud = __instance;
                // Sprites are generated before the custom buttons are created.
                CustomSprites.GenerateCustomSprites();
                CustomButtonManager.CreateCustomButtons(__instance);
            }
        }

        public static KillButtonManager KillButton = null;
        public static HudManager Hud = null;

        [HarmonyPatch(typeof(HudManager), nameof(HudManager.Update))]
        public static class HudUpdatePatch
        {
            public static void Postfix(HudManager __instance)
            {
                // Everything below is skipped until the local player has player data.
                if (!PlayerControl.LocalPlayer.PlayerDataNotNull()) return;

                CheckDelayedActions();
                RoleReveals.Update();
                DecoyManager.Update();
                if (CustomRoles.IsOperative(PlayerControl.LocalPlayer.PlayerId))
                {
                    // Common.OperativeGadgets updates only while IsOperative holds for the local player.
                    Common.OperativeGadgets.Update();
                }

                if (CustomGameOptions.GetBoolFromReference(OptionReference.DisableBodyReporting))
                {
                    // While the option holds, both the report button and its renderer's object are
                    // hidden again every frame.
                    if (__instance.ReportButton != null && __instance.ReportButton.renderer?.gameObject != null)
                    {
                        __instance.ReportButton.SetActive(false);
                        __instance.ReportButton.renderer.gameObject.SetActive(false);
                    }
                }
                if (CustomGameOptions.GetBoolFromReference(OptionReference.GhostsUseCrewmateVision))
                {
                    // Reactivates the shadow quad for a dead non-impostor whenever it is found
                    // switched off.
                    if (PlayerControl.LocalPlayer.PlayerDataNotNull() && __instance.ShadowQuad?.gameObject != null && !__instance.ShadowQuad.gameObject.activeSelf && PlayerControl.LocalPlayer.IsDead() && !PlayerControl.LocalPlayer.IsImpostor())
                    {
                        __instance.ShadowQuad.gameObject.SetActive(true);
                    }
                }
                if (PlayerControl.LocalPlayer != null)
                {
                    if (CustomRoles.IsArsonist(PlayerControl.LocalPlayer.PlayerId))
                    {
                        Wrappers.ArsonistState.Update();
                    }
                }

                if (CustomGameOptions.GetBoolFromReference(OptionReference.CommsSabotageAnonymous))
                {
                    CommsAnonymity.CheckCommsSabotageActive();
                    CommsAnonymity.Update();
                }

                // Chat is forced visible for impostors when ImpostorComms is on, and for lovers
                // whatever that option says.
                if ((PlayerControl.LocalPlayer != null && PlayerControl.LocalPlayer.IsImpostor() && CustomGameOptions.GetBoolFromReference(OptionReference.ImpostorComms)) ||
                    CustomRoles.IsLover(PlayerControl.LocalPlayer.PlayerId))
                {
                    if (__instance.Chat != null && !__instance.Chat.isActiveAndEnabled)
                    {
                        __instance.Chat.SetVisible(true);
                    }
                }
                CustomButtonManager.HudUpdate();
                BodyDragging.DragBodySearchUpdate();
                BodyDragging.DragBodyMoveUpdate();
                DoctorRevive.RevivePluginUpdate();
                Detective.DetectiveUpdate();

                if (PlayerControl.LocalPlayer.PlayerDataNotNull())
                {
                    KillButton = __instance.KillButton;
                    if (KillButton != null)
                    {
                        // The closest living player, the target of the sheriff and of friendly
                        // fire when it stands within kill distance.
                        var closest = Utils.GetClosestPlayer(PlayerControl.LocalPlayer, true);
                        // A player beyond kill distance is not a target. For example, with a kill
                        // distance of 1.0, a closest player 1.3 away makes closest null.
                        if (closest != null && Utils.GetTrueDistBetweenPlayers(closest, PlayerControl.LocalPlayer) > PaletteAndSettings.GetKillDistanceSetting())
                        {
                            closest = null;
                        }
                        bool alive = !PlayerControl.LocalPlayer.IsDead();
                        // && binds tighter than ?:, so closest becomes the target only when every
                        // condition holds. Otherwise null clears the previous frame's target.
                        PlayerControlPatches.FriendlyFireTarget = alive && PlayerControl.LocalPlayer.IsImpostor() && OptionReference.ImpostorsCanKillEachOther.GetBoolFromReference() && closest != null && closest.IsImpostor() ? closest : null;
                        if (CustomRoles.IsSheriff(PlayerControl.LocalPlayer.PlayerId))
                        {
                            // The kill button shows only while the sheriff is alive, and its
                            // sprite and target are reassigned every frame.
                            KillButton.gameObject.SetActive(alive);
                            KillButton.renderer.sprite = Sheriff.KillButtonSprite;
                            Sheriff.Target = closest;
                            KillButton.SetTarget(closest);
                            // For the sheriff, the current timer comes from Sheriff and
                            // the maximum from the SheriffKillCooldown option. Q triggers the
                            // kill.
                            KillButton.SetCoolDown(Sheriff.SheriffKillTimer(), CustomGameOptions.GetValueFromReference(OptionReference.SheriffKillCooldown));
                            if (Input.GetKeyDown(KeyCode.Q))
                            {
                                KillButton.PerformKill();
                            }
                        }
                        // Decoy targets are checked only for living impostors and sheriffs.
                        if (alive && (PlayerControl.LocalPlayer.IsImpostor() || CustomRoles.IsSheriff(PlayerControl.LocalPlayer.PlayerId)))
                        {
                            DecoyManager.CheckDecoyTargets();
                        }
                    }
                }
            }
        }
    }
}
