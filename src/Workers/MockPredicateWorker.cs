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
    public static class MockPredicateWorker
    {
        public static PlayerControl _ContextPredicate;

        //This class checks for when each player loads in. Remote players are added
        //to the version dictionary and the local player sends its version number
        //to the others once.
        public static bool classPredicate = false;
        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.FixedUpdate))]
        [HarmonyPostfix]
        public static void VersionMismatchUpdate(PlayerControl __instance)
        {
            if(PlayerExtensions.PlayerDataNotNull(__instance) && __instance.PlayerId < Wrapper.DecoyIdOffset)
            {
                if(!PlayerExtensions.IsLocalPlayer(__instance) && !SchemaTask.ExistsInDictionary(__instance.PlayerId)) 
                {
                    SchemaTask.AddPlayer(__instance.PlayerId);
                }
                else if(PlayerExtensions.IsLocalPlayer(__instance) && !classPredicate) 
                {
                    MessageWriter writer = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId, (byte) SpaceController.VersionHandshake, Hazel.SendOption.None, -1);
                    writer.Write(PlayerControl.LocalPlayer.PlayerId);
                    writer.Write("1.8.1");
                    AmongUsClient.Instance.FinishRpcImmediately(writer);
                    classPredicate = true;
                }
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.Start))]
        public static class HelperPredicateQueue
        {
            public static void Postfix(PlayerControl __instance) 
            {
                classPredicate = false;
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.OnDestroy))]
        public static class ContainerIssuer
        {
            public static void Postfix(PlayerControl __instance)
            {
                if(!PlayerExtensions.IsLocalPlayer(__instance) && __instance.PlayerId < Wrapper.DecoyIdOffset) 
                {
                    //If a player crashes, the version information for that player is removed
                    //from the dictionary to prevent a memory leak.
                    SchemaTask.RemovePlayer(__instance.PlayerId);
                }
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.RpcSetInfected))]
        public static class ValueIssuer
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
        public static class ComposerIssuer
        {
            public static void Prefix([HarmonyArgument(1)] MessageReader message, [HarmonyArgument(0)] int callId)
            {
                try
                {
                    if(callId == (int)SpaceController.VersionHandshake)
                    {
                        byte _playerId = message.ReadByte();
                        string _version = message.ReadString();
                        SchemaTask.SetVersion(_playerId, _version);
                    } 
                    
                    else if(callId == (int)SpaceController.DragNboy)
                    {
                        byte _playerId1 = message.ReadByte();
                        byte _playerId2 = message.ReadByte();
                        RpcHandler.DragBody(_playerId1, _playerId2);
                    }

                    else if(callId == (int)SpaceController.DropNboy)
                    {
                        byte _playerId = message.ReadByte(); 
                        RpcHandler.DropBody(_playerId);
                    }

                    else if(callId == (int)SpaceController.ReviveObject)
                    {
                        byte _playerId = message.ReadByte(); 
                        byte _searchPredicate = message.ReadByte();
                        RpcHandler.RevivePlayer(_playerId, _searchPredicate);
                    }

                    else if(callId == (int)SpaceController.AsignComposer)
                    {
                        RpcHandler.SetRoles(message);
                    }

                    else if(callId == (int)SpaceController.SynOphenFlags)
                    {
                        RpcHandler.SyncSettings(message);
                    }

                    else if(callId == (int)SpaceController.NodeQuery)
                    {
                        RpcHandler.SheriffKill(message);
                    }

                    else if(callId == (int)SpaceController.DataPredicate)
                    {
                        PlayerControl _sourcePlayer = Utils.GetPlayerById(message.ReadByte());
                        PlayerControl _clientPlayer = Utils.GetPlayerById(message.ReadByte());
                        RpcHandler.ActivateDisguise(_sourcePlayer, _clientPlayer);
                    }

                    else if(callId == (int)SpaceController.SirverionCarrot)
                    {
                        PlayerControl _sourcePlayer = Utils.GetPlayerById(message.ReadByte());
                        PlayerControl _clientPlayer = Utils.GetPlayerById(message.ReadByte());
                        RpcHandler.ActivateDisguise(_sourcePlayer, _clientPlayer);
                    }

                    else if(callId == (int)SpaceController.RosePredicate) 
                    {
                        Mapping.ClearAllDisguises();
                    }

                    else if(callId == (int)SpaceController.TestPredicate) 
                    {
                        byte _context = message.ReadByte();
                        RpcHandler.DisposeBody(_context);
                    }

                    else if(callId == (int)SpaceController.ControlPredicate) 
                    {
                        BodyDragging.DropAllBodies();
                    }

                    else if(callId == (int)SpaceController.SearchComposer)
                    {
                        RpcHandler.Ignite();
                    }

                    else if(callId == (int)SpaceController.ApplicationFlags) 
                    {
                        RpcHandler.ImpostorFriendlyFireKill(message);
                    }

                    else if(callId == (int)SpaceController.RepeatQueue)
                    {
                        /// Set CreateDecoy
                        Wrapper.CreateDecoy(Utils.GetPlayerById(message.ReadByte()));
                    }

                    else if(callId == (int)SpaceController.BadAttatchment)
                    {
                        /// Set DestroyDecoy
                        Wrapper.DestroyDecoy(message.ReadByte());
                    }

                    else if(callId == (int)SpaceController.ForcedPredicate)
                    {
                        /// Set MurderDecoy
                        PlayerControl _sourcePlayer = Utils.GetPlayerById(message.ReadByte());
                        byte _clientPlayer = message.ReadByte();
                        Wrapper.MurderDecoy(_sourcePlayer, _clientPlayer);
                    }

                    else if(callId == (int)SpaceController.ScreenPredicate)
                    {
                        /// Set SwapDecoy
                        byte _clientPlayer = message.ReadByte();
                        Wrapper.SwapDecoy(_clientPlayer);
                    }
						
					else if(callId == (int)SpaceController.AssignQueue)
                    {
                        /// Set Bloody Jester
                        byte _clientPlayer = message.ReadByte();
                        ProcessPredicateWorker.SetJesterLeavingBloodyPrints(true);
                    }
					
					else if(callId == (int)SpaceController.ProcedureTask)
                    {
                        /// Set Non Bloody Jester
                        byte _clientPlayer = message.ReadByte();
                        ProcessPredicateWorker.SetJesterLeavingBloodyPrints(false);
                    }
                }
                catch (Exception ex)
                {
                    ProccesorPredicate.m_ListenerPredicate.LogMessage(ex.Message);
                    ProccesorPredicate.m_ListenerPredicate.LogMessage("RPC Error: Check that all players in the lobby have installed TownOfImpostors and have the same versions.");
                }
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.MurderPlayer))]
        public static class AttrTaskComp
        {  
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

                if(EventPredicateWorker.GetBoolFromReference(LcidList.KillersLeaveBloodyPrints)) 
                {
                    Detective.AddKiller(__instance);
                }
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.Die))]
        public static class RecordIssuer
        {
            public static void Postfix(PlayerControl __instance)
            {
                Detective.AddDeadPlayer(__instance);

                // Reset sprites to prevent another instance of dragging shenanigans
                List<DeadBody> _attempts = UnityEngine.Object.FindObjectsOfType<DeadBody>().ToList();
                for(int i = 0; i < _attempts.Count; i++) 
                {
                    if(!Setter.server.ContainsKey(_attempts[i].ParentId)) 
                    {
                        Setter.server.Add(_attempts[i].ParentId, _attempts[i].gameObject.GetComponent<SpriteRenderer>());
                        if(Setter.val && Setter._Value <= 0f) 
                        {
                            _attempts[i].GetComponent<SpriteRenderer>().material.SetColor("_BackColor", Setter._Client);
                            _attempts[i].GetComponent<SpriteRenderer>().material.SetColor("_BodyColor", Setter._Client);
                        }
                    }
                }

                if(BodyDragging.DraggedBodies != null && BodyDragging.DraggedBodies.ContainsKey(__instance.PlayerId)) 
                {
                    RpcHandler.DropBody(__instance.PlayerId);
                }

                if(Wrapper.Decoys.ContainsKey(__instance.PlayerId)) 
                {
                    Wrapper.DestroyDecoy(__instance.PlayerId);
                }

                if(EventPredicateWorker.GetBoolFromReference(LcidList.LoversModifier) && CustomRoles.LoversExist() && EventPredicateWorker.GetBoolFromReference(LcidList.LoversDieTogether)) 
                {
                    if(CustomRoles.IsLover(__instance.PlayerId))
                    {
                        PlayerControl _loveOne = CustomRoles.GetLover(__instance.PlayerId);
                        if(_loveOne != null)
                        {
                            if(PlayerExtensions.IsImpostor(_loveOne)) {
                                _loveOne.MurderPlayer(_loveOne);
                            } 
                            else 
                            {
                                PlayerExtensions.SetImpostor(_loveOne, true);
                                _loveOne.MurderPlayer(_loveOne);
                                PlayerExtensions.SetImpostor(_loveOne, false);
                            }
                        }
                    }
                }

                Utils.CheckWinConditions();

                ShipStatus.Instance.BeginCalled = true;

                Utils.UpdateDeadBodies();
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.Revive))]
        public static class ServerIssuer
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
        public static class AccountPredicateWorker
        {
            public static void Postfix([HarmonyArgument(0)] IGDMNKLDEPI gameOptionsData)
            {
                if(PlayerControl.AllPlayerControls.Count > 1) 
                {
                    RpcHandler.RpcSyncSettings();
                }
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.CmdReportDeadBody))]
        public static class AnnotationIssuerWrapper
        {
            //Prevents the body objects from being destroyed w/o calling OnDestroy() in the prefab
            public static bool Prefix(GameData.OFKOJOKOOAK __instance, [HarmonyArgument(0)] GameData.OFKOJOKOOAK playerInfo)
            {
                if(playerInfo != null && EventPredicateWorker.GetBoolFromReference(LcidList.DisableBodyReporting)) {
                    return false;
                }

                RpcHandler.RpcDropAllBodies();
                BodyDragging.ClearBloodSplats();
                return true;
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.CoStartMeeting))]
        public static class AdapterPredicateQueue
        {
            public static void Prefix(GameData.OFKOJOKOOAK __instance)
            {
                RpcHandler.RpcDropAllBodies();
                BodyDragging.ClearBloodSplats();
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.SetTasks))]
        public static class TestPredicateQueue
        {
            public static void Postfix(PlayerControl __instance)
            {
                MockPredicateWorker.SetImportantTaskText(__instance);
            }
        }

        public static bool tokenizerPredicate = false;
        private static void SetImportantTaskText(PlayerControl __instance) 
        {
            // Gotta keep any custom important tasks going.
            if(PlayerControl.LocalPlayer != null && PlayerExtensions.IsLocalPlayer(__instance))
            {
                // Add fake tasks text
                if(CustomRoles.IsJester(PlayerControl.LocalPlayer.PlayerId) || CustomRoles.IsArsonist(PlayerControl.LocalPlayer.PlayerId))
                {
                    GameObject _gameObject = new GameObject("FakeTasks");
                    ImportantTextTask _queryProcco = _gameObject.AddComponent<ImportantTextTask>();
                    _queryProcco.GJAPPOMNAIO(999u);
                    _queryProcco.transform.SetParent(__instance.transform, false);
                    _queryProcco.Text = $"[FFFFFFFF]Fake Tasks:[FFFFFFFF]";
                    __instance.myTasks.Insert(0, _queryProcco);
                }

                // Add Color/Role Description Text
                List<Role> _entriesProcco = CustomRoles.Roles.Keys.ToList();
                for(int i = 0; i < _entriesProcco.Count; i++)
                {
                    CustomRoles.RoleEntry _databaseWorker = null;
                    if(CustomRoles.Roles.TryGetValue(_entriesProcco[i], out _databaseWorker)) {
                        if(_databaseWorker.PlayerIds.Contains(PlayerControl.LocalPlayer.PlayerId))
                        {
                            GameObject _gameObject = new GameObject("RoleDescription");
                            ImportantTextTask _queryProcco = _gameObject.AddComponent<ImportantTextTask>();
                            _queryProcco.GJAPPOMNAIO(999u);
                            _queryProcco.transform.SetParent(__instance.transform, false);
                            _queryProcco.Text = _databaseWorker.Info.TaskText + "\n";
                            __instance.myTasks.Insert(0, _queryProcco);
                            break;
                        }
                    }
                }

                // Add Lovers partner name
                if(CustomRoles.Modifiers[ModifierType.Lovers].PlayerIds.Count == 2 && CustomRoles.IsLover(PlayerControl.LocalPlayer.PlayerId))
                {
                    GameObject _gameObject = new GameObject("LoverDescription");
                    ImportantTextTask _queryProcco = _gameObject.AddComponent<ImportantTextTask>();
                    _queryProcco.GJAPPOMNAIO(999u);
                    _queryProcco.transform.SetParent(__instance.transform, false);
                    string _loveText = "";
                    if(PlayerExtensions.IsLocalPlayer(LoversManager.Lover1)) 
                    {
                        _loveText = PlayerExtensions.GetPlayerName(LoversManager.Lover2);
                    }
                    else 
                    {
                        _loveText = PlayerExtensions.GetPlayerName(LoversManager.Lover1);
                    }
                    _queryProcco.Text = $"[{CustomRoles.Modifiers[ModifierType.Lovers].ColorHex}]In Love with[FFFFFFFF] {_loveText}\n";
                    __instance.myTasks.Insert(0, _queryProcco);
                }
            }
            tokenizerPredicate = true;
        }

        [HarmonyPatch(typeof(PlayerControl.BMAHBGFMEGD), "MoveNext")]
        public static class ParserIssuer
        {
            public static void Postfix(PlayerControl __instance)
            {
                tokenizerPredicate = false;
            }
        }

        [HarmonyPatch(typeof(PlayerControl), nameof(PlayerControl.CompleteTask))]
        public static class ServicePredicateWorker
        {
            public static void Postfix(PlayerControl __instance) 
            {
                if(__instance != null && __instance.myTasks != null && PlayerExtensions.PlayerDataNotNull(PlayerControl.LocalPlayer))
                {
                    if(CustomRoles.IsInformant(__instance.PlayerId)) 
                    {
                        int _counterProcco = 0;
                        for(int i = 0; i < __instance.myTasks.Count; i++) 
                        {
                            if(PlayerExtensions.PlayerDataNotNull(__instance) && PlayerExtensions.IsDead(__instance) && (__instance.myTasks[i].TaskType == default(CBFIAGIGOFA) && __instance.myTasks[i].Id == 0))
                            {
                                continue;
                            }
                            
                            if(!__instance.myTasks[i].IsComplete && __instance.myTasks[i].Id != 999 && __instance.myTasks[i].Id != 997 && __instance.myTasks[i].Id != 998 && __instance.myTasks[i].Id != byte.MaxValue)
                            {
                                _counterProcco++;
                            }
                        }
                        RoleReveals.RevealInformant(__instance, _counterProcco);

                        if(_counterProcco <= 0 &&  PlayerExtensions.IsLocalPlayer(__instance))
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
