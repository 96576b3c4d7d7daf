/*
 * Harmony patches on Vent that keep a dragged body in step with venting and let extra roles use
 * vents. The prefix on the method patched as AFIBGDGMNEA sets
 * Queues.BodyDragging.LocalPlayerInVent for the local player. Depending on CanVentWithBody, it
 * then either drops the player's dragged body through Composer.RpcHandler.DropBody or hides the
 * body in place. The postfix on NFFLCEOEGNF clears that flag and resets the pet's colour; with
 * CanVentWithBody on, it moves the hidden body to the vent with the exit vent's Id and sends a
 * drop followed by a drag, so the body stays attached. The CanUse prefix replaces the game's
 * answer for Plumbers, and for Jesters when JesterCanUseVents is on.
 */
using System;
using System.Linq;
using HarmonyLib;
using Hazel;
using TownOfImpostors;
using TownOfImpostors.Wrappers;
using UnityEngine;

namespace TownOfImpostors.Common
{
    public static class VentPatches
    {
        /// <summary>
        /// A prefix, so the body is dropped or hidden before the patched Vent method's own code
        /// runs; pc is that method's first argument.
        /// </summary>
        [HarmonyPatch(typeof(Vent), "AFIBGDGMNEA")]
        public static class VentEnterPatch
        {
            public static void Prefix(Vent __instance, [HarmonyArgument(0)] PlayerControl pc)
            {
                Workers.PluginLog.Log.LogMessage(pc.PlayerId + " entered vent");
                // LocalPlayerInVent follows only this client's own player; calls for other players
                // skip this step.
                if (PlayerExtensions.IsLocalPlayer(pc))
                {
                    Queues.BodyDragging.LocalPlayerInVent = true;
                }

                // When venting with a body is off, the body is dropped outright. Otherwise it
                // stays in DraggedBodies, hidden, so the exit patch can show it again.
                if (!Workers.CustomGameOptions.GetBoolFromReference(OptionReference.CanVentWithBody))
                {
                    if (Queues.BodyDragging.DraggedBodies.ContainsKey(pc.PlayerId))
                    {
                        // An entry can exist with a null Body, so both the key check and the null
                        // check must pass before anything is done.
                        if (Queues.BodyDragging.DraggedBodies[pc.PlayerId].Body != null)
                        {
                            Composer.RpcHandler.DropBody(pc.PlayerId);
                        }
                    }
                }
                else
                {
                    if (Queues.BodyDragging.DraggedBodies.ContainsKey(pc.PlayerId))
                    {
                        if (Queues.BodyDragging.DraggedBodies[pc.PlayerId].Body != null)
                        {
                            // Hiding takes three steps: the Animator is disabled, the first child
                            // is deactivated, then the body object itself. The exit patch turns
                            // back on only the body object.
                            Queues.BodyDragging.DraggedBodies[pc.PlayerId].Body.GetComponent<Animator>().enabled = false;
                            Queues.BodyDragging.DraggedBodies[pc.PlayerId].Body.transform.GetChild(0).gameObject.SetActive(false);
                            Queues.BodyDragging.DraggedBodies[pc.PlayerId].Body.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }

        [HarmonyPatch(typeof(Vent), "NFFLCEOEGNF")]
        public static class VentExitPatch
        {
            public static void Postfix(Vent __instance, [HarmonyArgument(0)] PlayerControl pc)
            {
                // The matcher holds the vent this postfix runs on, so the LINQ search below can
                // find the scene Vent with the same Id.
                VentIdMatcher ventMatcher = new VentIdMatcher();
                ventMatcher.ExitVent = __instance;

                Workers.PluginLog.Log.LogMessage(pc.PlayerId + " exited vent");
                if (PlayerExtensions.IsLocalPlayer(pc))
                {
                    Queues.BodyDragging.LocalPlayerInVent = false;
                }

                if (pc.CurrentPet != null)
                {
                    // While comms anonymity is active and CommsSabotageAnonymous is on, the pet
                    // sprite and its shadow get alpha 0. Otherwise both go back to opaque white,
                    // since Color(1, 1, 1) has alpha 1.
                    if (Workers.CustomGameOptions.GetBoolFromReference(OptionReference.CommsSabotageAnonymous) && Workers.CommsAnonymity.IsActive)
                    {
                        if (pc.CurrentPet.rend != null)
                        {
                            pc.CurrentPet.rend.color = new Color(1f, 1f, 1f, 0f);
                        }

                        if (pc.CurrentPet.shadowRend != null)
                        {
                            pc.CurrentPet.shadowRend.color = new Color(1f, 1f, 1f, 0f);
                        }
                    }
                    else
                    {
                        if (pc.CurrentPet.rend != null)
                        {
                            pc.CurrentPet.rend.color = new Color(1f, 1f, 1f);
                        }

                        if (pc.CurrentPet.shadowRend != null)
                        {
                            pc.CurrentPet.shadowRend.color = new Color(1f, 1f, 1f);
                        }
                    }
                }

                // The body was hidden on entry. Here it is first shown again at the player's
                // rendered position, then moved onto the vent below.
                if (Workers.CustomGameOptions.GetBoolFromReference(OptionReference.CanVentWithBody))
                {
                    if (Queues.BodyDragging.DraggedBodies.ContainsKey(pc.PlayerId))
                    {
                        if (Queues.BodyDragging.DraggedBodies[pc.PlayerId].Body != null)
                        {
                            Queues.BodyDragging.DraggedBodies[pc.PlayerId].Body.gameObject.SetActive(true);
                            Queues.BodyDragging.DraggedBodies[pc.PlayerId].Body.transform.position = PlayerExtensions.GetPlayerRenderer(pc).gameObject.transform.position;
                            // The dead player's id and the body reference are read before
                            // DropBody, so that DragBody afterwards can reattach the same body to
                            // pc.
                            byte bodyPlayerId = Queues.BodyDragging.DraggedBodies[pc.PlayerId].DeadPlayer.PlayerId;
                            // Enumerable.First throws InvalidOperationException if no Vent in the
                            // scene has the exit vent's Id.
                            Vent vent = Enumerable.First(Enumerable.Where(UnityEngine.Object.FindObjectsOfType<Vent>(), new Func<Vent, bool>(ventMatcher.IsSameVent)));
                            var draggedBody = Queues.BodyDragging.DraggedBodies[pc.PlayerId].Body;
                            Composer.RpcHandler.DropBody(pc.PlayerId);
                            // After the drop, the body is placed on the vent and activated, then
                            // relinked. For example, pc 3 dragging dead player 7 gives DropBody(3)
                            // followed by DragBody(3, 7).
                            draggedBody.transform.position = vent.transform.position;
                            draggedBody.gameObject.SetActive(true);
                            Composer.RpcHandler.DragBody(pc.PlayerId, bodyPlayerId);
                        }
                    }
                }
            }
            /// <summary>
            /// Wraps the exit vent as captured state so IsSameVent can be passed as a Func&lt;Vent,
            /// bool&gt;. Vents match by Id, not by reference.
            /// </summary>
            private sealed class VentIdMatcher
            {
                public Vent ExitVent;
                internal bool IsSameVent(Vent x)
                {
                    return x.Id == ExitVent.Id;
                }
            }
        }

        [HarmonyPatch(typeof(Vent), nameof(Vent.CanUse))]
        public static class VentCanUsePatch
        {
            /// <summary>
            /// Returning false skips the game's CanUse and keeps the out values and __result set
            /// here. Returning true lets the original method decide.
            /// </summary>
            public static bool Prefix(Vent __instance, ref float __result, [HarmonyArgument(0)] GameData.OFKOJOKOOAK playerInfo, [HarmonyArgument(1)] out bool canUse, [HarmonyArgument(2)] out bool couldUse)
            {
                // Both out parameters are assigned first because C# requires them on every path,
                // including the return true path.
                canUse = false;
                couldUse = false;
                float distance = float.MaxValue;
                PlayerControl playerControl = PlayerExtensions.GetPlayerControl(playerInfo);
                // && binds tighter than ||, so this reads as Plumber, or Jester with
                // JesterCanUseVents on; the player must also have data and be alive. A dead
                // Plumber falls through to the game's own check.
                if ((Composer.CustomRoles.IsPlumber(playerControl.PlayerId) || Composer.CustomRoles.IsJester(playerControl.PlayerId) && Workers.CustomGameOptions.GetBoolFromReference(OptionReference.JesterCanUseVents)) && PlayerExtensions.PlayerDataNotNull(playerControl) && !PlayerExtensions.IsDead(playerControl))
                {
                    couldUse = true;
                    canUse = couldUse;
                    if (canUse)
                    {
                        // The distance from the player's true position narrows canUse. With
                        // UsableDistance 1.0, a distance of 0.8 keeps canUse true, while 1.2
                        // clears it and couldUse stays true.
                        distance = Vector2.Distance(playerControl.GetTruePosition(), __instance.transform.position);
                        canUse &= (distance <= __instance.UsableDistance);
                    }
                    // __result reports the measured distance even when it is beyond
                    // UsableDistance.
                    __result = distance;
                    return false;
                }

                return true;
            }
        }
    }
}
