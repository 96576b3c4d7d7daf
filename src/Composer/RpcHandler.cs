/*
 * Keeps every client of a game in step for the mod's custom actions: role assignment, option
 * values, body dragging and disposal, revives, sheriff and impostor kills, jester and arsonist
 * wins, disguises and decoys. Most actions come as a pair. An Rpc-prefixed method writes a
 * CustomRpc message with StartRpcImmediately and FinishRpcImmediately to all clients (target -1),
 * then applies the same effect at once on the sending client by calling the matching plain method.
 * Methods that take a MessageReader must read fields in exactly the order the sender wrote them.
 * Shared state lives in static holders such as CustomRoles, BodyDragging, Disguises and
 * CustomGameOptions, which both the sending and receiving paths change.
 */
using DeathReason              = KAPJFCMEBJE;
using System;
using System.Collections.Generic;
using System.Linq;
using Hazel;
using UnityEngine;
using HarmonyLib;
using TownOfImpostors.Common;
using TownOfImpostors.Queues;
using TownOfImpostors.Wrappers;
using TownOfImpostors.Workers;
using Object = UnityEngine.Object;

namespace TownOfImpostors.Composer
{
    public static class RpcHandler
    {
       
        /// <summary>
        /// Serialises role assignment as one length-prefixed byte array of player ids per entry:
        /// first every key of CustomRoles.Roles, then every key of CustomRoles.Modifiers, in
        /// dictionary enumeration order. SetRoles reads them back positionally, so both clients
        /// must enumerate the same keys in the same order, or arrays land on the wrong role.
        /// Example: Sheriff with ids [3] and Jester with [] are sent as length 1, byte 3, then
        /// length 0.
        /// </summary>
        public static void RpcSetRoles()
        {
              PluginLog.Log.LogMessage("RPC: Setting Roles");
            var writer = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId,
                (byte) CustomRpc.SetRoles, SendOption.None, -1);
            var roleKeys = CustomRoles.Roles.Keys.ToList();
            for (var i = 0; i < roleKeys.Count; i++)
            {
            
                // The key comes from this same dictionary, so TryGetValue succeeds and each key
                // writes exactly one array, even an empty one. This keeps the array count equal to
                // the key count.
                if (CustomRoles.
                        Roles.TryGetValue(roleKeys[i], out _)) writer.WriteBytesAndSize(CustomRoles.Roles[roleKeys[i]].PlayerIds.ToArray());
            }

            var modifierKeys = CustomRoles.Modifiers.Keys.ToList();
            for (var h = 0; h < modifierKeys.Count; h++)
            {
              
                if (CustomRoles.Modifiers.TryGetValue(modifierKeys[h],
                        out _)) writer.WriteBytesAndSize(CustomRoles.Modifiers[modifierKeys[h]].PlayerIds.ToArray());
            }
            // The setup calls below run after the lists are final. SetRoles runs the same sequence
            // in the same order, so sender and receivers derive lovers, arsonist, doctor, decoy
            // and name state from identical lists.
            AmongUsClient.Instance.FinishRpcImmediately(writer);

            LoversManager.SetLovers();
            ArsonistState.Setup();
            DoctorRevive.Setup();
            DecoyManager.Setup();
            SetRoleColors();
        }
        
        /// <summary>
        /// Receiving side of RpcSetRoles. It replaces each role's and then each modifier's
        /// PlayerIds with the next array in the message, so the read order here must mirror the
        /// write order there.
        /// </summary>
        public static void SetRoles(MessageReader message)
        {
             PluginLog.Log.LogMessage("Setting Roles");

             var roleKeys = CustomRoles.Roles.Keys.ToList();
             for (var i = 0; i < roleKeys.Count; i++)
             {
                 if (CustomRoles.
                         Roles.TryGetValue(roleKeys[i], out _)) CustomRoles.Roles[roleKeys[i]].PlayerIds = message.ReadBytesAndSize().ToList();
             }
             var modifierKeys = CustomRoles.Modifiers.Keys.ToList();
             for (var h = 0; h < modifierKeys.Count; h++)
             {
                 if (CustomRoles.Modifiers.TryGetValue(modifierKeys[h],
                         out _)) CustomRoles.Modifiers[modifierKeys[h]].PlayerIds = message.ReadBytesAndSize().ToList();
             }
               
             LoversManager.SetLovers();
             ArsonistState.Setup();
             DoctorRevive.Setup();
             DecoyManager.Setup();
             SetRoleColors();
        }

        /// <summary>
        /// Colours player names through SetupName. With ShowSheriff on, every listed sheriff's name
        /// is styled on this client. This requires a Role.Sheriff entry in CustomRoles.Roles,
        /// because the indexer is used directly.
        /// </summary>
        public static void SetRoleColors()
        {
            if (CustomGameOptions.GetBoolFromReference(OptionReference.ShowSheriff))
            {
                for (var i = 0; i < CustomRoles.Roles[Role.Sheriff].PlayerIds.Count; i++)
                    PlayerExtensions.SetupName(
                        Utils.GetPlayerById(CustomRoles.Roles[Role.Sheriff].PlayerIds[i]),
                        CustomRoles.Roles[Role.Sheriff].Info);
            }
            

            // With SameRolesKnowEachOther on, the local player sees the role styling of everyone
            // in any role that includes them, themself included. Players in other roles are left
            // unstyled.
            if (CustomGameOptions.GetBoolFromReference(OptionReference.SameRolesKnowEachOther))
            {
                var roleKeys = CustomRoles.Roles.Keys.ToList();
                for (var i = 0; i < roleKeys.Count; i++)
                {
                    if (CustomRoles.
                            Roles.TryGetValue(roleKeys[i], out _))
                        if (CustomRoles.Roles[roleKeys[i]].PlayerIds.Contains(
                                PlayerControl.LocalPlayer.PlayerId))
                            for (var j = 0; j < CustomRoles.Roles[roleKeys[i]].PlayerIds.Count; j++)
                                PlayerExtensions.SetupName(
                                    Utils.GetPlayerById(CustomRoles.Roles[roleKeys[i]].PlayerIds[j]),
                                    CustomRoles.Roles[roleKeys[i]].Info);
                }
            }
        }
        
        /// <summary>
        /// Sends each option's Value in CustomGameOptions.Options array order with no count or ids.
        /// The receiver pairs values with options purely by position.
        /// </summary>
        public static void RpcSyncSettings()
        {
            var writer = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId,
                (byte)CustomRpc.SyncSettings, SendOption.None, -1);
            
            for (var i = 0; i < CustomGameOptions.Options.Length; i++)
            {
                writer.Write(CustomGameOptions.Options[i].Value);
            }
            AmongUsClient.Instance.FinishRpcImmediately(writer);
        }

        /// <summary>
        /// Reads one byte per option, in array order. The pair stays aligned only while each
        /// written Value takes one byte and both clients have the same Options array length and
        /// order.
        /// </summary>
        public static void SyncSettings(MessageReader message)
        {
            for (var i = 0; i < CustomGameOptions.Options.Length; i++)
            {
                CustomGameOptions.Options[i].Value = message.ReadByte();
            }
        }

        /// <summary>
        /// Message payload is dragger id, then dead player id. The same pair is then applied
        /// locally.
        /// </summary>
        public static void RpcDragBody(byte draggingPlayerId, byte deadPlayerId)
        {
            var writer = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId,
                (byte)CustomRpc.DragBody, SendOption.None, -1);
            writer.Write(draggingPlayerId);
            writer.Write(deadPlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(writer);
            DragBody(draggingPlayerId, deadPlayerId);
        }
        
        /// <summary>
        /// Starts a drag of the DeadBody whose ParentId is the dead player's id. If no such body
        /// exists, nothing changes.
        /// </summary>
        public static void DragBody(byte draggingPlayerId, byte deadPlayerId)
        {
            var draggingPlayer = Utils.GetPlayerById(draggingPlayerId);
            var deadPlayer = Utils.GetPlayerById(deadPlayerId);
            var body = Object.FindObjectsOfType<DeadBody>().FirstOrDefault(b => b.ParentId == deadPlayerId);
            if (body != null)
            {
                // A body may have only one dragger. If another player already holds this body,
                // that drag is ended first with the local DropBody. No message is needed here
                // because every client runs this same step.
                var dragProperties = BodyDragging.DraggedBodies.Values.ToList();
                for (var i = 0; i < dragProperties.Count; i++)
                {
                    if (dragProperties[i].Body.ParentId == body.ParentId)
                    {
                        DropBody(dragProperties[i].DraggingPlayer.PlayerId);
                        break;
                    }
                }
                // Records the body's current localPosition as the starting position of the new
                // drag.
                BodyDragging.AddDragBodyProperty(draggingPlayerId, draggingPlayer, deadPlayer, body, body.transform.localPosition);

                // Marks the Detective record for this corpse as moved, if one exists.
                if (Detective.DeadPlayers.ContainsKey(deadPlayerId))
                {
                    Detective.DeadPlayers[deadPlayerId].WasMoved = true;
                }
            }
        }
        
        /// <summary>
        /// Payload is only the dragger's id, because drags are keyed by the dragging player.
        /// </summary>
        public static void RpcDropBody(byte draggingPlayerId)
        {
            var writer = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId,
                (byte)CustomRpc.DropBody, SendOption.None, -1);
            writer.Write(draggingPlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(writer);
            DropBody(draggingPlayerId);
        }
        
        public static void DropBody(byte draggingPlayerId)
        {
            BodyDragging.RemoveDragBodyProperty(draggingPlayerId);
        }
        
        /// <summary>
        /// Carries no payload: every client simply clears all drags.
        /// </summary>
        public static void RpcDropAllBodies()
        {
            PluginLog.Log.LogMessage("RPC: Dropping all bodies");
            var writer = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId,
                (byte)CustomRpc.DropAllBodies, SendOption.None, -1);
            AmongUsClient.Instance.FinishRpcImmediately(writer);
            BodyDragging.DropAllBodies();
        }
        
      
        /// <summary>
        /// Argument and write order are target first, then reviver. RevivePlayer takes them in the
        /// same order.
        /// </summary>
        public static void RpcRevivePlayer(byte targetRevivePlayerId, byte revivingPlayerId)
        {
            PluginLog.Log.LogMessage("RPC attempting to revive player -- Reviving Player: " + revivingPlayerId + "  | Target Player: " + targetRevivePlayerId.ToString());
            var writer = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId,
                (byte)CustomRpc.RevivePlayer, SendOption.None, -1);
            writer.Write(targetRevivePlayerId);
            writer.Write(revivingPlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(writer);
            RevivePlayer(targetRevivePlayerId, revivingPlayerId);
        }
        
        /// <summary>
        /// Brings the target back at the reviver's position and removes their corpse. A DeadBody
        /// with the target's ParentId must exist, because body is dereferenced by the log line and
        /// destroyed further down without a null check.
        /// </summary>
        public static void RevivePlayer(byte targetRevivePlayerId, byte revivingPlayerId)
        {
            var targetPlayer = Utils.GetPlayerById(targetRevivePlayerId);
            var revivingPlayer = Utils.GetPlayerById(revivingPlayerId);
            var body = Object.FindObjectsOfType<DeadBody>().FirstOrDefault(b => b.ParentId == targetRevivePlayerId);
            PluginLog.Log.LogMessage("Revived Player: " + body.ParentId.ToString());
            if (targetPlayer != null)
            {
                // Any player dragging this corpse is released before the corpse is destroyed, so
                // BodyDragging does not keep an entry pointing at a destroyed object.
                var draggingPlayerIds = BodyDragging.DraggedBodies.Keys.ToList();
                for (var i = 0; i < draggingPlayerIds.Count; i++)
                {
                    if (BodyDragging.DraggedBodies[draggingPlayerIds[i]].DeadPlayer.PlayerId == targetRevivePlayerId)
                    {
                        RpcDropBody(draggingPlayerIds[i]);
                        break;
                    }
                }
                targetPlayer.Revive();
                targetPlayer.transform.localPosition = revivingPlayer.transform.localPosition;
                Object.Destroy(body.gameObject);

                // Only the revived player's own client does this part. With LoseRoleOnRevive on,
                // it resets their own name, removes the first entry of their task list, and sets
                // Sheriff.LastKillTime to now so anything timed from it starts over at the revive.
                if (PlayerExtensions.IsLocalPlayer(targetRevivePlayerId))
                {
                    if (CustomGameOptions.GetBoolFromReference(OptionReference.LoseRoleOnRevive))
                    {
                        PlayerExtensions.ResetName(targetPlayer);
                    }
                    targetPlayer.myTasks.RemoveAt(0);
                    Sheriff.LastKillTime = DateTime.UtcNow;
                }
                
                // Runs on every client. With LoseRoleOnRevive on, a revived player whose role is a
                // crewmate role is removed from that role's list, loses tasks with Id 999, and
                // gets a reset name.
                if (CustomGameOptions.GetBoolFromReference(OptionReference.LoseRoleOnRevive))
                {
                    var role = CustomRoles.GetRole(targetPlayer.PlayerId);
                    if (CustomRoles.
                            Roles.ContainsKey(role))
                        if (CustomRoles.Roles[role].Info.IsCrewmate)
                        {
                            CustomRoles.Roles[role].PlayerIds.Remove(targetPlayer.PlayerId);
                            
                            for (var j = 0; j < targetPlayer.myTasks.Count; j++)
                            {
                                if (targetPlayer.myTasks[j].Id == 999u)
                                {
                                    targetPlayer.myTasks.RemoveAt(j);
                                }
                            }
                            PlayerExtensions.ResetName(targetPlayer);
                    
                            // The stored original look gets the plain name in white, so a later
                            // disguise reset restores the role-free name.
                            if (Disguises.OriginalLooks.ContainsKey(targetRevivePlayerId))
                            {
                                Disguises.OriginalLooks[targetRevivePlayerId].Name = PlayerExtensions.GetPlayerName(targetPlayer);
                                Disguises.OriginalLooks[targetRevivePlayerId].NameColor = new Color(1f, 1f, 1f, 1f);
                            }
                        }

                    // Footprints are cleared whenever LoseRoleOnRevive is on, whatever the revived
                    // player's role.
                    Detective.RemoveAllFootprints();
                }
            }
        }

        /// <summary>
        /// Does nothing when Sheriff.Target is null. A kill is allowed on an impostor, on an
        /// arsonist if CanKillArsonist is set, or on a jester if CanKillJester is set. Every kill,
        /// including the sheriff's own death, goes out as the same SheriffKill message holding the
        /// killer id and the victim id.
        /// </summary>
        public static void RpcSheriffKill()
        {
            if (Sheriff.Target != null)
            {
                PluginLog.Log.LogMessage($"RPC: Sheriff (PlayerID: {PlayerControl.LocalPlayer.PlayerId}) Attempted to Kill PlayerID: {Sheriff.Target.PlayerId}");
                if (PlayerExtensions.IsImpostor(Sheriff.Target) || 
                    (CustomRoles.IsArsonist(Sheriff.Target.PlayerId) && CustomGameOptions.GetBoolFromReference(OptionReference.CanKillArsonist)) || 
                    (CustomRoles.IsJester(Sheriff.Target.PlayerId) && CustomGameOptions.GetBoolFromReference(OptionReference.CanKillJester)))
                {
                    // Kill the player also RPC: Sheriff kill
                    var writer = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId,
                        (byte) CustomRpc.SheriffKill, SendOption.None, -1);
                    writer.Write(PlayerControl.LocalPlayer.PlayerId);
                    writer.Write(Sheriff.Target.PlayerId);
                    AmongUsClient.Instance.FinishRpcImmediately(writer);
                    // The target's disguise is dropped on all clients before the murder, so the
                    // corpse and kill show the target's own looks.
                    RpcDeactivateDisguise(Sheriff.Target.PlayerId);
                    PlayerControl.LocalPlayer.MurderPlayer(Sheriff.Target);
                    SheriffKillCheckJesterWin(Sheriff.Target);
                }
                else
                {
                    // call the sheriff kill if the config is allowed
                    if (CustomGameOptions.GetBoolFromReference(OptionReference.SheriffCanKillNonImpostors))
                    {
                        // When SheriffCanKillNonImpostors is on, the wrong target still dies.
                        // Execution then falls through to the self-kill below, so the sheriff dies
                        // as well.
                        var writer = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId,
                            (byte) CustomRpc.SheriffKill, SendOption.None, -1);
                        writer.Write(PlayerControl.LocalPlayer.PlayerId);
                        writer.Write(Sheriff.Target.PlayerId);
                        AmongUsClient.Instance.FinishRpcImmediately(writer);
                        PlayerControl.LocalPlayer.MurderPlayer(Sheriff.Target);
                        PlayerControl.LocalPlayer.SetKillTimer(0f);
                        SheriffKillCheckJesterWin(Sheriff.Target);
                    }

                    // Not an allowed kill so the sheriff kills himself to balance out the game/punish the sheriff.
                    // RPC Sheriff kills Sheriff
                    var selfKillWriter = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId,
                        (byte) CustomRpc.SheriffKill, SendOption.None, -1);
                    selfKillWriter.Write(PlayerControl.LocalPlayer.PlayerId);
                    selfKillWriter.Write(PlayerControl.LocalPlayer.PlayerId);
                    AmongUsClient.Instance.FinishRpcImmediately(selfKillWriter);
                    PlayerControl.LocalPlayer.MurderPlayer(PlayerControl.LocalPlayer);
                }
            }
        }
        
        /// <summary>
        /// Reads killer id and then victim id in the order RpcSheriffKill wrote them. The killer's
        /// timer is zeroed before the murder, which also covers the sheriff-kills-self case.
        /// </summary>
        public static void SheriffKill(MessageReader message)
        {
            var playerKilling = Utils.GetPlayerById(message.ReadByte());
            var playerTarget = Utils.GetPlayerById(message.ReadByte());
            playerKilling.SetKillTimer(0f);
            playerKilling.MurderPlayer(playerTarget);
            SheriffKillCheckJesterWin(playerTarget);
            PluginLog.Log.LogMessage("Sheriff kill: " + playerKilling.PlayerId.ToString() + " has killed " + playerTarget.PlayerId.ToString());
        }
        
        /// <summary>
        /// With JesterWinsFromSheriffKill on, a sheriff killing a jester sets JesterWon. Every
        /// jester is then revived and flagged a living impostor, and every other player loses
        /// infection, dies by exile and is flagged a dead non-impostor. The jesters are left as the
        /// only living impostors. A null target is ignored.
        /// </summary>
        public static void SheriffKillCheckJesterWin(PlayerControl targetPlayer)
        {
            if (targetPlayer != null)
            {
                if (CustomRoles.IsJester(targetPlayer.PlayerId) && CustomGameOptions.GetBoolFromReference(OptionReference.JesterWinsFromSheriffKill))
                {
                    PluginLog.Log.LogMessage("Jester Victory Detected");
                    JesterState.JesterWon = true;
                    for (var i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                    {
                        if (PlayerControl.AllPlayerControls[i] != null)
                        {
                            if (CustomRoles.IsJester(PlayerControl.AllPlayerControls[i].PlayerId))
                            {
                                PlayerControl.AllPlayerControls[i].Revive();
                                PlayerExtensions.SetDead(PlayerControl.AllPlayerControls[i], false);
                                PlayerExtensions.SetImpostor(PlayerControl.AllPlayerControls[i], true);
                            }
                            else
                            {
                                PlayerControl.AllPlayerControls[i].RemoveInfected();
                                PlayerControl.AllPlayerControls[i].Die(DeathReason.Exile);
                                PlayerExtensions.SetDead(PlayerControl.AllPlayerControls[i], true);
                                PlayerExtensions.SetImpostor(PlayerControl.AllPlayerControls[i], false);
                            }

                        }
                    }   
                }
            }
        }
        
        /// <summary>
        /// Disguises the local player as Disguises.SampledPlayer, which must be set. The payload is
        /// the local id, then the sampled id. LocalDisguiseActive is set before the looks change.
        /// </summary>
        public static void RpcActivateDisguise()
        {
            PluginLog.Log.LogMessage("RPC: Attempting to activate disguise");
            var writer = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId,
                (byte)CustomRpc.ActivateDisguise, SendOption.None, -1);
            writer.Write(PlayerControl.LocalPlayer.PlayerId);
            writer.Write(Disguises.SampledPlayer.PlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(writer);
            Disguises.LocalDisguiseActive = true;
            ActivateDisguise(PlayerControl.LocalPlayer, Disguises.SampledPlayer);
        }

        /// <summary>
        /// Ends a disguise by writing the player's id as both reference and target.
        /// ActivateDisguise then dresses the player as themself, which also removes their
        /// DisguisedAs entry. Only the affected player's own client clears LocalDisguiseActive.
        /// </summary>
        public static void RpcDeactivateDisguise(byte refPlayerId)
        {
            PluginLog.Log.LogMessage($"RPC: Player {refPlayerId} Attempting to de-activate disguise");
            var player = Utils.GetPlayerById(refPlayerId);
            var writer = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId,
                (byte)CustomRpc.DeactivateDisguise, SendOption.None, -1);
            writer.Write(refPlayerId);
            writer.Write(refPlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(writer);
            if (PlayerExtensions.IsLocalPlayer(refPlayerId)) Disguises.LocalDisguiseActive = false;
            ActivateDisguise(player, player);
        }
        
        /// <summary>
        /// Copies the target's stored look onto refPlayer: skin, hat, pet, name, name colour and
        /// body colours. OriginalLooks is filled by StoreOriginalLooks first and then indexed by
        /// the target id, which throws if no entry exists.
        /// </summary>
        public static void ActivateDisguise(PlayerControl refPlayer, PlayerControl targetPlayer)
        {
            Disguises.StoreOriginalLooks();
            // Any old mapping is removed before adding, so Add never meets a duplicate key.
            // Disguising a player as themself leaves them with no mapping at all.
            if (Disguises.IsDisguised(refPlayer)) Disguises.DisguisedAs.Remove(refPlayer.PlayerId);
            if (refPlayer.PlayerId != targetPlayer.PlayerId) Disguises.DisguisedAs.Add(refPlayer.PlayerId, targetPlayer.PlayerId);
            PluginLog.Log.LogMessage($"Disguise: Reference Player {refPlayer.PlayerId} | Target Player {targetPlayer.PlayerId}");
            var state = Disguises.OriginalLooks[targetPlayer.PlayerId];      
            if (refPlayer.MyPhysics != null) refPlayer.MyPhysics.SetSkin(state.SkinId);
            if (refPlayer.HatRenderer != null) refPlayer.HatRenderer.SetHat(state.HatId, state.ColorId);
            // The old pet is destroyed and a new one is built from state.PetId as an index into
            // HatManager.AllPets, then placed at the player and bound to them as its Source.
            if (refPlayer.CurrentPet)
            {
                Object.Destroy(refPlayer.CurrentPet.gameObject);                
            }
            refPlayer.CurrentPet = Object.Instantiate(DestroyableSingleton<HatManager>.Instance.AllPets[(int)state.PetId]);
            refPlayer.CurrentPet.transform.position = refPlayer.transform.position;
            refPlayer.CurrentPet.Source = refPlayer;
            refPlayer.nameText.Text = state.Name;
            refPlayer.nameText.Color = state.NameColor;
            // A player inside a vent keeps the new pet invisible by setting alpha 0 on its
            // renderer and shadow.
            if (refPlayer.CurrentPet != null && refPlayer.inVent)
            {
                if (refPlayer.CurrentPet.rend != null)
                {
                    refPlayer.CurrentPet.rend.color = new Color(1f, 1f, 1f, 0.0f);
                }
                if (refPlayer.CurrentPet.shadowRend != null)
                {
                    refPlayer.CurrentPet.shadowRend.color = new Color(1f, 1f, 1f, 0.0f);
                }
            }
            // While comms anonymity is active, the body shows the anonymous colour instead of the
            // disguise colour. The pet below always uses the disguise colour, looked up by
            // state.ColorId in the palette arrays.
            if (CommsAnonymity.IsActive)
            {
                PlayerExtensions.GetPlayerRenderer(refPlayer).material.SetColor("_BackColor", CommsAnonymity.AnonymousColor);
                PlayerExtensions.GetPlayerRenderer(refPlayer).material.SetColor("_BodyColor", CommsAnonymity.AnonymousColor);
            }
            else
            {
                PlayerExtensions.GetPlayerRenderer(refPlayer).material.SetColor("_BackColor", PaletteAndSettings.GetShadowColors()[state.ColorId]);
                PlayerExtensions.GetPlayerRenderer(refPlayer).material.SetColor("_BodyColor", PaletteAndSettings.GetBodyColors()[state.ColorId]);
            }
            
            if (refPlayer.CurrentPet != null)
            {
                refPlayer.CurrentPet.rend.material.SetColor("_BackColor", PaletteAndSettings.GetShadowColors()[state.ColorId]);
                refPlayer.CurrentPet.rend.material.SetColor("_BodyColor", PaletteAndSettings.GetBodyColors()[state.ColorId]);
            }
            // Halting NetTransform stops any movement still in progress when the looks are
            // swapped.
            refPlayer.NetTransform.Halt();
        }

        /// <summary>
        /// Carries no payload: each client clears its own disguise records.
        /// </summary>
        public static void RpcClearAllDisguises()
        {
            PluginLog.Log.LogMessage("RPC: Clearing All Disguises");
            var writer = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId,
                (byte)CustomRpc.ClearAllDisguises, SendOption.None, -1);
            AmongUsClient.Instance.FinishRpcImmediately(writer);
            Disguises.ClearAllDisguises();
        }
        
        public static void RpcDisposeBody(byte refPlayerId)
        {
            PluginLog.Log.LogMessage("RPC: Disposing body");
            var writer = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId,
                (byte)CustomRpc.DisposeBody, SendOption.None, -1);
            writer.Write(refPlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(writer);
            DisposeBody(refPlayerId);
        }
        
        /// <summary>
        /// refPlayerId is the dragging player's id, since drags are keyed by dragger. If that
        /// player holds a body, a blood splat is made at the vent closest to them and the body is
        /// removed. When no drag exists, nothing happens.
        /// </summary>
        public static void DisposeBody(byte refPlayerId)
        {
            PluginLog.Log.LogMessage("Body disposed by player: " + refPlayerId.ToString());
            if (BodyDragging.DraggedBodies.TryGetValue(refPlayerId,
                out _))
            {
                if (BodyDragging.DraggedBodies[refPlayerId].DraggingPlayer != null)
                {
                    BodyDragging.CreateBloodSplat(Utils.GetClosestVent(BodyDragging.DraggedBodies[refPlayerId].DraggingPlayer, false));
                }
                if (BodyDragging.DraggedBodies[refPlayerId].Body != null)
                {
                    // The body reference is taken before DropBody removes the drag entry it came
                    // from, and is destroyed only afterwards.
                    var body = BodyDragging.DraggedBodies[refPlayerId].Body;
                    DropBody(refPlayerId);
                    Object.Destroy(body.gameObject);

                }
            }
        }
        
        /// <summary>
        /// Writes the local id, but Ignite itself takes no arguments and acts on
        /// ArsonistState.Arsonist, which must be set on every client.
        /// </summary>
        public static void RpcIgnite()
        {
            PluginLog.Log.LogMessage("RPC: Arsonist Ignite Activate");
            var writer = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId,
                (byte)CustomRpc.Ignite, SendOption.None, -1);
            writer.Write(PlayerControl.LocalPlayer.PlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(writer);
            Ignite();
        }
        
        /// <summary>
        /// Ends the game in the arsonist's favour. Each arsonist is flagged a living impostor.
        /// Every other player loses infection and impostor status and is murdered by
        /// ArsonistState.Arsonist, whose kill timer is zeroed before each kill.
        /// </summary>
        public static void Ignite()
        {
            ArsonistState.ArsonistWon = true;
            PlayerExtensions.SetDead(ArsonistState.Arsonist, false);
            PlayerExtensions.SetImpostor(ArsonistState.Arsonist, true);
            for (var i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (PlayerControl.AllPlayerControls[i] != null)
                {
                    if (CustomRoles.IsArsonist(PlayerControl.AllPlayerControls[i].PlayerId))
                    {
                        PlayerExtensions.SetDead(PlayerControl.AllPlayerControls[i], false);
                        PlayerExtensions.SetImpostor(PlayerControl.AllPlayerControls[i], true);
                    }
                    else
                    {
                        PlayerControl.AllPlayerControls[i].RemoveInfected();
                        PlayerExtensions.SetImpostor(PlayerControl.AllPlayerControls[i], false);
                        ArsonistState.Arsonist.SetKillTimer(0f);
                        ArsonistState.Arsonist.MurderPlayer(PlayerControl.AllPlayerControls[i]);
                    }
                }
            }
            // Two copies of the same win sprite sit under the HUD at 35% alpha on Unity's UI layer
            // 5. Sorting orders -5 and 5 put one copy behind and one in front of HUD sprites at
            // the default order 0.
            var arsonistImageFlood = new GameObject("ArsonistWinOverlay");
            arsonistImageFlood.transform.SetParent(HudPatches.Hud.transform, false);
            var arsonistImageSR = arsonistImageFlood.AddComponent<SpriteRenderer>();
            arsonistImageSR.sprite = CustomSprites.Sprites[SpriteName.ArsonistWinOverlay];
            arsonistImageFlood.layer = 5;
            arsonistImageSR.sortingOrder = -5;
            arsonistImageFlood.transform.position = new Vector3(0f, 0f, 0f);
            arsonistImageFlood.transform.localPosition = new Vector3(0f, 0f, 0f);
            arsonistImageFlood.transform.localScale = new Vector3(1f, 1f, 1f);
            arsonistImageSR.color = new Color(1f, 1f, 1f, 0.35f);
                
            var arsonistImageFlood2 = new GameObject("ArsonistWinOverlay2");
            arsonistImageFlood2.transform.SetParent(HudPatches.Hud.transform, false);
            var arsonistImageSR2 = arsonistImageFlood2.AddComponent<SpriteRenderer>();
            arsonistImageSR2.sprite = CustomSprites.Sprites[SpriteName.ArsonistWinOverlay];
            arsonistImageFlood2.layer = 5;
            arsonistImageSR2.sortingOrder = 5;
            arsonistImageFlood2.transform.position = new Vector3(0f, 0f, 0f);
            arsonistImageFlood2.transform.localPosition = new Vector3(0f, 0f, 0f);
            arsonistImageFlood2.transform.localScale = new Vector3(1f, 1f, 1f);
            arsonistImageSR2.color = new Color(1f, 1f, 1f, 0.35f);
        }
        
        /// <summary>
        /// Sends killer id and target id, strips the target's disguise on every client, then
        /// murders the target locally. It does nothing when FriendlyFireTarget is null.
        /// </summary>
        public static void RpcImpostorFriendlyFire()
        {
            if (PlayerControlPatches.FriendlyFireTarget != null)
            {
                PluginLog.Log.LogMessage($"RPC: Impostor (PlayerID: {PlayerControl.LocalPlayer.PlayerId}) Attempted to Kill PlayerID: {PlayerControlPatches.FriendlyFireTarget.PlayerId}");
                var writer = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId,
                    (byte) CustomRpc.ImpostorFriendlyFire, SendOption.None, -1);
                writer.Write(PlayerControl.LocalPlayer.PlayerId);
                writer.Write(PlayerControlPatches.FriendlyFireTarget.PlayerId);
                AmongUsClient.Instance.FinishRpcImmediately(writer);
                RpcDeactivateDisguise(PlayerControlPatches.FriendlyFireTarget.PlayerId);
                PlayerControl.LocalPlayer.MurderPlayer(PlayerControlPatches.FriendlyFireTarget);
            }
        }
        
        /// <summary>
        /// Reads killer and target ids in the order RpcImpostorFriendlyFire wrote them. It zeroes
        /// the killer's timer before the murder.
        /// </summary>
        public static void ImpostorFriendlyFireKill(MessageReader message)
        {
            var playerKilling = Utils.GetPlayerById(message.ReadByte());
            var playerTarget = Utils.GetPlayerById(message.ReadByte());
            playerKilling.SetKillTimer(0f);
            playerKilling.MurderPlayer(playerTarget);
            PluginLog.Log.LogMessage("Impostor Friendly Fire Kill: " + playerKilling.PlayerId.ToString() + " has killed " + playerTarget.PlayerId.ToString());
        }

        /// <summary>
        /// Payload is the owner's player id. The decoy is built locally from the same
        /// PlayerControl.
        /// </summary>
        public static void RpcCreateDecoy(PlayerControl refPlayer)
        {
            var writer = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId,
                (byte)CustomRpc.CreateDecoy, SendOption.None, -1);
            writer.Write(refPlayer.PlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(writer);
            DecoyManager.CreateDecoy(refPlayer);
        }
        
        public static void RpcDestroyDecoy(byte refPlayerId)
        {
            var writer = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId,
                (byte)CustomRpc.DestroyDecoy, SendOption.None, -1);
            writer.Write(refPlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(writer);
            DecoyManager.DestroyDecoy(refPlayerId);
        }
        
        /// <summary>
        /// The message carries the owner id, found by subtracting DecoyIdOffset from the decoy's
        /// id, rather than the decoy id itself. The byte cast wraps modulo 256 if decoyId is below
        /// the offset.
        /// </summary>
        public static void RpcMurderDecoy(byte killerId, byte decoyId)
        {
            var ownerId = (byte) (decoyId - DecoyManager.DecoyIdOffset);
            var writer = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId,
                (byte)CustomRpc.MurderDecoy, SendOption.None, -1);
            writer.Write(killerId);
            writer.Write(ownerId);
            AmongUsClient.Instance.FinishRpcImmediately(writer);
            DecoyManager.MurderDecoy(Utils.GetPlayerById(killerId), ownerId);
        }
        
        public static void RpcSwapDecoy(byte refPlayerId)
        {
            var writer = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId,
                (byte)CustomRpc.SwapDecoy, SendOption.None, -1);
            writer.Write(refPlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(writer);
            DecoyManager.SwapDecoy(refPlayerId);
        }

        /// <summary>
        /// The id goes into the message only. The local call takes just the on/off flag.
        /// </summary>
        public static void RpcJesterBloodyPrintsOn(byte refPlayerId)
        {
            var writer = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId,
                (byte)CustomRpc.JesterBloodyPrintsOn, SendOption.None, -1);
            writer.Write(refPlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(writer);
            JesterState.SetJesterLeavingBloodyPrints(true);
        }

        /// <summary>
        /// Mirror of RpcJesterBloodyPrintsOn with the flag set to false.
        /// </summary>
        public static void RpcJesterBloodyPrintsOff(byte refPlayerId)
        {
            var writer = AmongUsClient.Instance.StartRpcImmediately(PlayerControl.LocalPlayer.NetId,
                (byte)CustomRpc.JesterBloodyPrintsOff, SendOption.None, -1);
            writer.Write(refPlayerId);
            AmongUsClient.Instance.FinishRpcImmediately(writer);
            JesterState.SetJesterLeavingBloodyPrints(false);
        }
    }
}
