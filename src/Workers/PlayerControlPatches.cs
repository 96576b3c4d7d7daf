/*
 * Harmony patches on PlayerControl tie the mod's features to game events. A FixedUpdate postfix
 * registers remote players and broadcasts the local version once, with the shared VersionSent flag
 * reset by the Start postfix. A HandleRpc prefix routes custom RPC ids to their handlers. Death,
 * murder, report and meeting patches keep dragged bodies, decoys, lovers and the sheriff
 * consistent. SetTasks adds role text to the task list, and CompleteTask counts the Informant's
 * remaining work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using HarmonyLib;
using Hazel;
using BepInEx;
using BepInEx.Configuration;
using TownOfImpostors.Common;
using TownOfImpostors.Composer;
using TownOfImpostors.Queues;
using TownOfImpostors.Wrappers;
using BepInEx.Logging;

namespace TownOfImpostors.Workers
{
    [HarmonyPatch]
    public static class PlayerControlPatches
    {
        public static PlayerControl FriendlyFireTarget;

        //This patch checks for when each player loads in. Remote players are added
        //to the version dictionary and the local player sends its version number
        //to the others once.
        public static bool VersionSent = false;
        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.FixedUpdate))]
        [HarmonyPostfix]
        public static void VersionMismatchUpdate(PlayerControl __instance)
        {
            // The postfix runs every physics frame for every PlayerControl, and ids at or above
            // DecoyIdOffset are skipped so decoy objects are never registered or treated as
            // players.
            if(PlayerExtensions.PlayerDataNotNull(__instance) && __instance.PlayerId < DecoyManager.DecoyIdOffset)
            {
                // ExistsInDictionary keeps each remote player from being added more than once,
                // even though this check repeats every frame.
                if(!PlayerExtensions.IsLocalPlayer(__instance) && !VersionMismatchChecker.ExistsInDictionary(__instance.PlayerId)) 
                {
                    VersionMismatchChecker.AddPlayer(__instance.PlayerId);
                }
                else if(PlayerExtensions.IsLocalPlayer(__instance) && !VersionSent) 
                {
                    // The payload is the player id byte followed by the version string, the same
                    // order the VersionHandshake branch of the HandleRpc prefix reads them back.
                    MessageWriter writer = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte) CustomRpc.VersionHandshake, Hazel.SendOption.None, -1);
                    writer.Write(PlayerControl.LocalPlayer.PlayerId);
                    writer.Write("1.8.1");
                    AmongUsClient.Instance.FinishRpcImmediately(writer);
                    // Set only after the RPC is finished, so the message goes out once until a
                    // Start postfix clears the flag again.
                    VersionSent = true;
                }
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.Start))]
        public static class PlayerControlStartPatch
        {
            public static void Postfix(PlayerControl __instance) 
            {
                // Any PlayerControl starting, including a newly joined remote player, clears the
                // flag, so the local client rebroadcasts its version on its next FixedUpdate and
                // the newcomer receives it.
                VersionSent = false;
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.OnDestroy))]
        public static class PlayerControlOnDestroyPatch
        {
            public static void Postfix(PlayerControl __instance)
            {
                // Uses the same filter as registration: only remote, non-decoy ids were ever
                // added, so only those are removed.
                if(!PlayerExtensions.IsLocalPlayer(__instance) && __instance.PlayerId < DecoyManager.DecoyIdOffset) 
                {
                    //If a player crashes, the version information for that player is removed
                    //from the dictionary to prevent a memory leak.
                    VersionMismatchChecker.RemovePlayer(__instance.PlayerId);
                }
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.RpcSetInfected))]
        public static class PlayerControlRpcSetInfectedPatch
        {
            public static void Postfix()
            {
                //When the game starts for non host players it's possible for the game to assign
                //their role before they receive the network updates from the host telling them
                //their role. This makes sure the special roles are still set on the players.
                CustomRoles.SetSpecialCustomRoles();
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.HandleRpc))]
        public static class PlayerControlHandleRpcPatch
        {
            /// <summary>
            /// Runs before the game's own HandleRpc and returns nothing, so the original always
            /// runs afterwards. Each branch must read bytes in the exact order the sender wrote
            /// them, or later fields are misread.
            /// </summary>
            public static void Prefix([HarmonyArgument(1)] MessageReader message, [HarmonyArgument(0)] int callId)
            {
                // Any exception from a read or a handler is logged and swallowed here, so a
                // malformed or mismatched custom message cannot stop the game's own RPC handling.
                try
                {
                    if(callId == (int)CustomRpc.VersionHandshake)
                    {
                        byte playerId = message.ReadByte();
                        string version = message.ReadString();
                        VersionMismatchChecker.SetVersion(playerId, version);
                    } 
                    
                    else if(callId == (int)CustomRpc.DragBody)
                    {
                        // Two bytes in order: the player doing the dragging, then the owner of the
                        // body being dragged.
                        byte draggingPlayerId = message.ReadByte();
                        byte deadPlayerId = message.ReadByte();
                        RpcHandler.DragBody(draggingPlayerId, deadPlayerId);
                    }

                    else if(callId == (int)CustomRpc.DropBody)
                    {
                        byte playerId = message.ReadByte(); 
                        RpcHandler.DropBody(playerId);
                    }

                    else if(callId == (int)CustomRpc.RevivePlayer)
                    {
                        // The revived player's id comes first, then the id of the player reviving
                        // them.
                        byte playerId = message.ReadByte(); 
                        byte revivingPlayerId = message.ReadByte();
                        RpcHandler.RevivePlayer(playerId, revivingPlayerId);
                    }

                    else if(callId == (int)CustomRpc.SetRoles)
                    {
                        // The whole reader is handed over and the handler consumes the rest of the
                        // payload itself; the same holds for SyncSettings, SheriffKill and
                        // ImpostorFriendlyFire.
                        RpcHandler.SetRoles(message);
                    }

                    else if(callId == (int)CustomRpc.SyncSettings)
                    {
                        RpcHandler.SyncSettings(message);
                    }

                    else if(callId == (int)CustomRpc.SheriffKill)
                    {
                        RpcHandler.SheriffKill(message);
                    }

                    else if(callId == (int)CustomRpc.ActivateDisguise)
                    {
                        // Both ids are resolved to PlayerControl objects before the call, source
                        // first and target second.
                        PlayerControl sourcePlayer = Utils.GetPlayerById(message.ReadByte());
                        PlayerControl targetPlayer = Utils.GetPlayerById(message.ReadByte());
                        RpcHandler.ActivateDisguise(sourcePlayer, targetPlayer);
                    }

                    else if(callId == (int)CustomRpc.DeactivateDisguise)
                    {
                        PlayerControl sourcePlayer = Utils.GetPlayerById(message.ReadByte());
                        PlayerControl targetPlayer = Utils.GetPlayerById(message.ReadByte());
                        RpcHandler.ActivateDisguise(sourcePlayer, targetPlayer);
                    }

                    else if(callId == (int)CustomRpc.ClearAllDisguises) 
                    {
                        Disguises.ClearAllDisguises();
                    }

                    else if(callId == (int)CustomRpc.DisposeBody) 
                    {
                        byte disposingPlayerId = message.ReadByte();
                        RpcHandler.DisposeBody(disposingPlayerId);
                    }

                    else if(callId == (int)CustomRpc.DropAllBodies) 
                    {
                        BodyDragging.DropAllBodies();
                    }

                    else if(callId == (int)CustomRpc.Ignite)
                    {
                        RpcHandler.Ignite();
                    }

                    else if(callId == (int)CustomRpc.ImpostorFriendlyFire) 
                    {
                        RpcHandler.ImpostorFriendlyFireKill(message);
                    }

                    else if(callId == (int)CustomRpc.CreateDecoy)
                    {
                        /// Set CreateDecoy
                        DecoyManager.CreateDecoy(Utils.GetPlayerById(message.ReadByte()));
                    }

                    else if(callId == (int)CustomRpc.DestroyDecoy)
                    {
                        /// Set DestroyDecoy
                        DecoyManager.DestroyDecoy(message.ReadByte());
                    }

                    else if(callId == (int)CustomRpc.MurderDecoy)
                    {
                        /// Set MurderDecoy
                        PlayerControl sourcePlayer = Utils.GetPlayerById(message.ReadByte());
                        // The target stays a raw byte id and is not looked up with GetPlayerById,
                        // unlike the source player.
                        byte targetPlayer = message.ReadByte();
                        DecoyManager.MurderDecoy(sourcePlayer, targetPlayer);
                    }

                    else if(callId == (int)CustomRpc.SwapDecoy)
                    {
                        /// Set SwapDecoy
                        byte targetPlayer = message.ReadByte();
                        DecoyManager.SwapDecoy(targetPlayer);
                    }
						
					else if(callId == (int)CustomRpc.JesterBloodyPrintsOn)
                    {
                        /// Set Bloody Jester
                        byte targetPlayer = message.ReadByte();
                        JesterState.SetJesterLeavingBloodyPrints(true);
                    }
					
					else if(callId == (int)CustomRpc.JesterBloodyPrintsOff)
                    {
                        /// Set Non Bloody Jester
                        byte targetPlayer = message.ReadByte();
                        JesterState.SetJesterLeavingBloodyPrints(false);
                    }
                }
                catch (Exception ex)
                {
                    // The exception message is logged first, then a hint about mod versions across
                    // the lobby.
                    PluginLog.Log.LogMessage(ex.Message);
                    PluginLog.Log.LogMessage("RPC Error: Check that all players in the lobby have installed TownOfImpostors and have the same versions.");
                }
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.MurderPlayer))]
        public static class PlayerControlMurderPlayerPatch
        {  
            /// <summary>
            /// Always returns true, so the original MurderPlayer still runs. A sheriff is flagged
            /// as impostor only for the length of that call, and the Postfix clears the flag.
            /// </summary>
            public static bool Prefix(PlayerControl __instance, [HarmonyArgument(0)] PlayerControl victim) 
            {
                if(CustomRoles.IsSheriff(__instance.PlayerId)) 
                {
                    PlayerExtensions.SetImpostor(__instance, true);
                    if(PlayerExtensions.IsLocalPlayer(__instance))
                    {
                        //Record when we killed someone to prevent the
                        //body from getting chucked into an ejection screen.
                        Sheriff.LastKillTime = DateTime.UtcNow;
                    }
                }
                return true;
            }

            public static void Postfix(PlayerControl __instance, [HarmonyArgument(0)] PlayerControl victim)
            {
                if(CustomRoles.IsSheriff(__instance.PlayerId)) 
                {
                    PlayerExtensions.SetImpostor(__instance, false);
                }

                // Recorded after the kill has happened, for any killer, the sheriff included,
                // whenever the bloody-prints option is on.
                if(CustomGameOptions.GetBoolFromReference(OptionReference.KillersLeaveBloodyPrints)) 
                {
                    Detective.AddKiller(__instance);
                }
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.Die))]
        public static class PlayerControlDiePatch
        {
            public static void Postfix(PlayerControl __instance)
            {
                // Called for every death before any cleanup, so the Detective sees each dead
                // player even when the steps below return early or throw.
                Detective.AddDeadPlayer(__instance);

                // Reset sprites to prevent another instance of dragging shenanigans
                List<DeadBody> deadBodies = UnityEngine.Object.FindObjectsOfType<DeadBody>().ToList();
                // Each body is registered once by ParentId. A body first seen while comms
                // anonymity is active and its fade has finished is recolored with AnonymousColor
                // at once, so it does not show its real colors until the next anonymity update.
                for(int i = 0; i < deadBodies.Count; i++) 
                {
                    if(!CommsAnonymity.BodyRenderers.ContainsKey(deadBodies[i].ParentId)) 
                    {
                        CommsAnonymity.BodyRenderers.Add(deadBodies[i].ParentId, deadBodies[i].gameObject.GetComponent<SpriteRenderer>());
                        if(CommsAnonymity.IsActive && CommsAnonymity.FadeTimeLeft <= 0f) 
                        {
                            deadBodies[i].GetComponent<SpriteRenderer>().material.SetColor("_BackColor", CommsAnonymity.AnonymousColor);
                            deadBodies[i].GetComponent<SpriteRenderer>().material.SetColor("_BodyColor", CommsAnonymity.AnonymousColor);
                        }
                    }
                }

                // DraggedBodies can be null, so that is checked before ContainsKey; a player who
                // dies while dragging drops the body on this client.
                if(BodyDragging.DraggedBodies != null && BodyDragging.DraggedBodies.ContainsKey(__instance.PlayerId)) 
                {
                    RpcHandler.DropBody(__instance.PlayerId);
                }

                // A decoy belonging to the dead player is destroyed along with them.
                if(DecoyManager.Decoys.ContainsKey(__instance.PlayerId)) 
                {
                    DecoyManager.DestroyDecoy(__instance.PlayerId);
                }

                // All three must hold: the Lovers modifier is on, lovers were assigned, and the
                // die-together option is set.
                if(CustomGameOptions.GetBoolFromReference(OptionReference.LoversModifier) && CustomRoles.LoversExist() && CustomGameOptions.GetBoolFromReference(OptionReference.LoversDieTogether)) 
                {
                    if(CustomRoles.IsLover(__instance.PlayerId))
                    {
                        PlayerControl lover = CustomRoles.GetLover(__instance.PlayerId);
                        if(lover != null)
                        {
                            // An impostor lover can kill themselves directly. A non-impostor lover
                            // is flagged as impostor around the self-kill and unflagged
                            // afterwards, the same pattern the sheriff murder patch uses.
                            if(PlayerExtensions.IsImpostor(lover)) {
                                lover.MurderPlayer(lover);
                            } 
                            else 
                            {
                                PlayerExtensions.SetImpostor(lover, true);
                                lover.MurderPlayer(lover);
                                PlayerExtensions.SetImpostor(lover, false);
                            }
                        }
                    }
                }

                // Win conditions are checked only after the lover's death, so both deaths count
                // toward the result.
                Utils.CheckWinConditions();

                ShipStatus.Instance.BeginCalled = true;

                // Runs last, after bodies, decoys and lovers have been handled; the Revive postfix
                // calls the same refresh.
                Utils.UpdateDeadBodies();
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.Revive))]
        public static class PlayerControlRevivePatch
        {
            public static void Postfix(PlayerControl __instance) 
            {
                Utils.UpdateDeadBodies();
            }
        }

        // Brings the host's game settings up to date for all clients.
        // When a new client joins, the other clients will sync with the host
        // Unfortunately the HudManager update cooldown loop overrides some of this though.
        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.RpcSyncSettings))]
        public static class PlayerControlRpcSyncSettingsPatch
        {
            /// <summary>
            /// Only forwards the mod's own settings when more than one PlayerControl exists, so
            /// there is someone to receive them.
            /// </summary>
            public static void Postfix([HarmonyArgument(0)] IGDMNKLDEPI gameOptionsData)
            {
                if(PlayerControl.AllPlayerControls.Count > 1) 
                {
                    RpcHandler.RpcSyncSettings();
                }
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.CmdReportDeadBody))]
        public static class PlayerControlCmdReportDeadBodyPatch
        {
            //Prevents the body objects from being destroyed w/o calling OnDestroy() in the prefab
            public static bool Prefix(GameData.OFKOJOKOOAK __instance, [HarmonyArgument(0)] GameData.OFKOJOKOOAK playerInfo)
            {
                // Blocks the call only when a player target is given and reporting is disabled; a
                // call with a null target still goes through.
                if(playerInfo != null && CustomGameOptions.GetBoolFromReference(OptionReference.DisableBodyReporting)) {
                    return false;
                }

                // Bodies are dropped on all clients and blood splats cleared before the original
                // report runs, so nothing is left mid-drag when the meeting begins.
                RpcHandler.RpcDropAllBodies();
                BodyDragging.ClearBloodSplats();
                return true;
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.CoStartMeeting))]
        public static class PlayerControlCoStartMeetingPatch
        {
            /// <summary>
            /// Does the same cleanup as the report prefix, so meetings reached without a body
            /// report are covered too.
            /// </summary>
            public static void Prefix(GameData.OFKOJOKOOAK __instance)
            {
                RpcHandler.RpcDropAllBodies();
                BodyDragging.ClearBloodSplats();
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.SetTasks))]
        public static class PlayerControlSetTasksPatch
        {
            public static void Postfix(PlayerControl __instance)
            {
                PlayerControlPatches.SetImportantTaskText(__instance);
            }
        }

        /// <summary>
        /// Set to true after each SetImportantTaskText call and reset to false by the MoveNext
        /// postfix below.
        /// </summary>
        public static bool ImportantTaskTextAdded = false;
        /// <summary>
        /// Each entry is inserted at index 0, so the last one added ends up on top. When all three
        /// apply, fake tasks go in first, then the role text pushes them to index 1, then the lover
        /// text pushes both down, giving lover, role, fake tasks from top to bottom.
        /// </summary>
        private static void SetImportantTaskText(PlayerControl player) 
        {
            // Gotta keep any custom important tasks going.
            if(PlayerControl.LocalPlayer != null && PlayerExtensions.IsLocalPlayer(player))
            {
                // Add fake tasks text
                if(CustomRoles.IsJester(PlayerControl.LocalPlayer.PlayerId) || CustomRoles.IsArsonist(PlayerControl.LocalPlayer.PlayerId))
                {
                    GameObject textObject = new GameObject("FakeTasks");
                    ImportantTextTask textTask = textObject.AddComponent<ImportantTextTask>();
                    // Gives the entry id 999, which the Informant task count below leaves out.
                    textTask.GJAPPOMNAIO(999u);
                    textTask.transform.SetParent(player.transform, false);
                    textTask.Text = $"[FFFFFFFF]Fake Tasks:[FFFFFFFF]";
                    player.myTasks.Insert(0, textTask);
                }

                // Add Color/Role Description Text
                List<Role> roles = CustomRoles.Roles.Keys.ToList();
                // Stops at the first role whose player list holds the local player, so at most one
                // role description is added.
                for(int i = 0; i < roles.Count; i++)
                {
                    CustomRoles.RoleEntry roleEntry = null;
                    if(CustomRoles.Roles.TryGetValue(roles[i], out roleEntry)) {
                        if(roleEntry.PlayerIds.Contains(PlayerControl.LocalPlayer.PlayerId))
                        {
                            GameObject textObject = new GameObject("RoleDescription");
                            ImportantTextTask textTask = textObject.AddComponent<ImportantTextTask>();
                            textTask.GJAPPOMNAIO(999u);
                            textTask.transform.SetParent(player.transform, false);
                            textTask.Text = roleEntry.Info.TaskText + "\n";
                            player.myTasks.Insert(0, textTask);
                            break;
                        }
                    }
                }

                // Add Lovers partner name
                if(CustomRoles.Modifiers[ModifierType.Lovers].PlayerIds.Count == 2 && CustomRoles.IsLover(PlayerControl.LocalPlayer.PlayerId))
                {
                    GameObject textObject = new GameObject("LoverDescription");
                    ImportantTextTask textTask = textObject.AddComponent<ImportantTextTask>();
                    textTask.GJAPPOMNAIO(999u);
                    textTask.transform.SetParent(player.transform, false);
                    string loverName = "";
                    // Whichever lover is the local player, the other one's name is shown.
                    if(PlayerExtensions.IsLocalPlayer(LoversManager.Lover1)) 
                    {
                        loverName = PlayerExtensions.GetPlayerName(LoversManager.Lover2);
                    }
                    else 
                    {
                        loverName = PlayerExtensions.GetPlayerName(LoversManager.Lover1);
                    }
                    textTask.Text = $"[{CustomRoles.Modifiers[ModifierType.Lovers].ColorHex}]In Love with[FFFFFFFF] {loverName}\n";
                    player.myTasks.Insert(0, textTask);
                }
            }
            // Set even when the player is not the local one and nothing was added.
            ImportantTaskTextAdded = true;
        }

        /// <summary>
        /// Patches MoveNext on the nested PlayerControl.BMAHBGFMEGD type, so the flag is reset
        /// after every step of that iterator.
        /// </summary>
        [HarmonyPatch(typeof(PlayerControl.BMAHBGFMEGD), "MoveNext")]
        public static class PlayerControlSetTasksMoveNextPatch
        {
            public static void Postfix(PlayerControl __instance)
            {
                ImportantTaskTextAdded = false;
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.CompleteTask))]
        public static class PlayerControlCompleteTaskPatch
        {
            public static void Postfix(PlayerControl __instance) 
            {
                // Runs for every player's completed task, but only when the local player's data is
                // present.
                if(__instance != null && __instance.myTasks != null && PlayerExtensions.PlayerDataNotNull(PlayerControl.LocalPlayer))
                {
                    if(CustomRoles.IsInformant(__instance.PlayerId)) 
                    {
                        int remainingTasks = 0;
                        for(int i = 0; i < __instance.myTasks.Count; i++) 
                        {
                            // For a dead Informant, entries with the default task type and id 0
                            // are skipped and never counted.
                            if(PlayerExtensions.PlayerDataNotNull(__instance) && PlayerExtensions.IsDead(__instance) && (__instance.myTasks[i].TaskType == default(CBFIAGIGOFA) && __instance.myTasks[i].Id == 0))
                            {
                                continue;
                            }
                            
                            // Ids 997, 998, 999 and 255 are not counted. For example, five real
                            // tasks with three done plus one id-999 text entry leave a count of 2.
                            if(!__instance.myTasks[i].IsComplete && __instance.myTasks[i].Id != 999 && __instance.myTasks[i].Id != 997 && __instance.myTasks[i].Id != 998 && __instance.myTasks[i].Id != byte.MaxValue)
                            {
                                remainingTasks++;
                            }
                        }
                        // Every client updates the Informant reveal with the current count on each
                        // completed task.
                        RoleReveals.RevealInformant(__instance, remainingTasks);

                        // The full reveal happens only on the Informant's own client, once no
                        // counted tasks remain.
                        if(remainingTasks <= 0 &&  PlayerExtensions.IsLocalPlayer(__instance))
                        {
                            RoleReveals.RevealImpostors();
                            RoleReveals.RevealJester();
                            RoleReveals.RevealArsonist();
                            RoleReveals.RevealCrewmates();
                        }
                    }
                }
            }
        }
    }
}
