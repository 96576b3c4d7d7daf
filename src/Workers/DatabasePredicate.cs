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
    /// <summary>
    /// HUD hooks that run delayed actions and per-role updates on every HUD refresh, and set the
    /// sheriff's kill cooldown.
    /// </summary>
    [HarmonyPatch]
    public static class DatabasePredicate
    {
        /// <summary>
        /// A pending action. _RepositoryIssuer is the seconds left, and customerIssuer runs once
        /// that reaches zero or below.
        /// </summary>
        public class PoolPredicateQueue
        {
            public float _RepositoryIssuer;
            public Action customerIssuer;
        }
        public static Dictionary<int, PoolPredicateQueue> paramsPredicate = new Dictionary<int, PoolPredicateQueue>();

        /// <summary>
        /// Counts each pending action down by the frame time and runs those that are due. At 60
        /// fps, 0.5 s left fires about 30 frames later.
        /// </summary>
        public static void CheckDelayedActions()
        {
            // Keys are copied first so entries can be removed inside the loop.
            List<int> keys = paramsPredicate.Keys.ToList();
            for (int i = 0; i < keys.Count; i++)
            {
                PoolPredicateQueue da = paramsPredicate[keys[i]];
                da._RepositoryIssuer -= Time.deltaTime;

                if (da._RepositoryIssuer <= 0f)
                {
                    // The action runs before its entry is removed. If it throws, the entry stays
                    // and fires again next frame. If it re-adds under the same key, the new entry
                    // is removed at once.
                    da.customerIssuer();
                    paramsPredicate.Remove(keys[i]);
                }
            }
        }

        [HarmonyPatch(typeof(HudManager), nameof(HudManager.Start))]
        public static class HudStartPatch
        {
            public static void Postfix(HudManager __instance)
            {
                // The HUD is stored and sprites are generated before the custom buttons are
                // created.
                m_SerializerPredicate = __instance;
                Visitor.GenerateCustomSprites();
                ModelPredicateWorker.CreateCustomButtons(__instance);
            }
        }

        public static KillButtonManager _ManagerPredicate = null;
        public static HudManager m_SerializerPredicate = null;

        [HarmonyPatch(typeof(HudManager), nameof(HudManager.Update))]
        public static class HudUpdatePatch
        {
            public static void Postfix(HudManager __instance)
            {
                // Nothing below runs until the local player has data.
                if (!PlayerControl.LocalPlayer.PlayerDataNotNull()) return;

                CheckDelayedActions();
                RoleReveals.Update();
                Wrapper.Update();
                if (CustomRoles.IsOperative(PlayerControl.LocalPlayer.PlayerId))
                {
                    // Common.OperativeGadgets updates only while IsOperative holds for the local player.
                    Common.OperativeGadgets.Update();
                }

                if (EventPredicateWorker.GetBoolFromReference(LcidList.DisableBodyReporting))
                {
                    if (__instance.ReportButton != null && __instance.ReportButton.renderer?.gameObject != null)
                    {
                        // While the option is on, the button and its renderer object are hidden
                        // every frame.
                        __instance.ReportButton.SetActive(false);
                        __instance.ReportButton.renderer.gameObject.SetActive(false);
                    }
                }
                if (EventPredicateWorker.GetBoolFromReference(LcidList.GhostsUseCrewmateVision))
                {
                    // Dead non-impostors get the shadow quad turned back on each frame.
                    if (PlayerControl.LocalPlayer.PlayerDataNotNull() && __instance.ShadowQuad?.gameObject != null && !__instance.ShadowQuad.gameObject.activeSelf && PlayerControl.LocalPlayer.IsDead() && !PlayerControl.LocalPlayer.IsImpostor())
                    {
                        __instance.ShadowQuad.gameObject.SetActive(true);
                    }
                }
                if (PlayerControl.LocalPlayer != null)
                {
                    if (CustomRoles.IsArsonist(PlayerControl.LocalPlayer.PlayerId))
                    {
                        Wrappers.Field.Update();
                    }
                }

                if (EventPredicateWorker.GetBoolFromReference(LcidList.CommsSabotageAnonymous))
                {
                    Setter.CheckCommsSabotageActive();
                    Setter.Update();
                }

                // Chat is forced visible for impostors when ImpostorComms is on, and for lovers
                // regardless of that option.
                if ((PlayerControl.LocalPlayer != null && PlayerControl.LocalPlayer.IsImpostor() && EventPredicateWorker.GetBoolFromReference(LcidList.ImpostorComms)) ||
                    CustomRoles.IsLover(PlayerControl.LocalPlayer.PlayerId))
                {
                    if (__instance.Chat != null && !__instance.Chat.isActiveAndEnabled)
                    {
                        __instance.Chat.SetVisible(true);
                    }
                }
                ModelPredicateWorker.HudUpdate();
                BodyDragging.DragBodySearchUpdate();
                BodyDragging.DragBodyMoveUpdate();
                DoctorRevive.RevivePluginUpdate();
                Detective.DetectiveUpdate();

                if (PlayerControl.LocalPlayer.PlayerDataNotNull())
                {
                    // The kill button is re-read from the HUD every frame.
                    _ManagerPredicate = __instance.KillButton;
                    if (_ManagerPredicate != null)
                    {
                        // The closest living player, the target of the sheriff and of friendly
                        // fire when it stands within kill distance.
                        var closest = Utils.GetClosestPlayer(PlayerControl.LocalPlayer, true);
                        if (closest != null && Utils.GetTrueDistBetweenPlayers(closest, PlayerControl.LocalPlayer) > PaletteAndSettings.GetKillDistanceSetting())
                        {
                            closest = null;
                        }
                        bool alive = !PlayerControl.LocalPlayer.IsDead();
                        MockPredicateWorker._ContextPredicate = alive && PlayerControl.LocalPlayer.IsImpostor() && LcidList.ImpostorsCanKillEachOther.GetBoolFromReference() && closest != null && closest.IsImpostor() ? closest : null;
                        if (CustomRoles.IsSheriff(PlayerControl.LocalPlayer.PlayerId))
                        {
                            _ManagerPredicate.gameObject.SetActive(alive);
                            _ManagerPredicate.renderer.sprite = Sheriff.KillButtonSprite;
                            Sheriff.Target = closest;
                            _ManagerPredicate.SetTarget(closest);
                            // For the sheriff, the current timer comes from Sheriff and
                            // the maximum from the SheriffKillCooldown option. Q triggers the
                            // kill.
                            _ManagerPredicate.SetCoolDown(Sheriff.SheriffKillTimer(), EventPredicateWorker.GetValueFromReference(LcidList.SheriffKillCooldown));
                            if (Input.GetKeyDown(KeyCode.Q))
                            {
                                _ManagerPredicate.PerformKill();
                            }
                        }
                        if (alive && (PlayerControl.LocalPlayer.IsImpostor() || CustomRoles.IsSheriff(PlayerControl.LocalPlayer.PlayerId)))
                        {
                            Wrapper.CheckDecoyTargets();
                        }
                    }
                }
            }
        }
    }
}
