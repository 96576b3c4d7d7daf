/*
 * Reveals players' roles to the local client. Each reveal renames a player with a role's info and
 * color, copies that name into Disguises.OriginalLooks, puts one notice task at the top of the
 * local player's task list and can attach an arrow pointing at the player. RevealInformant checks
 * a task-count threshold before calling RevealInformantProcess. On an impostor client that process
 * records the player in RevealedPlayers and may add an arrow. Each Update call reads the shared
 * static collections to follow deaths and revivals of tracked players, withdraw or restore the
 * notice, and steer the arrows. Reset empties all three collections.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TownOfImpostors.Common;
using TownOfImpostors.Workers;
using TownOfImpostors.Wrappers;
using TownOfImpostors.Composer;

namespace TownOfImpostors.Queues
{
    /// <summary>
    /// Per-round state for informant reveals. RevealedPlayers holds the revealed players by PlayerId,
    /// DeadRevealedPlayers holds those among them seen dead, and Arrows holds one arrow per target.
    /// Reset clears all three between rounds.
    /// </summary>
    public static class RoleReveals
    {
        /// <summary>
        /// Entries are only added by AddArrow, which allows at most one entry per PlayerId.
        /// </summary>
        public static List<TargetArrow> Arrows                  = new List<TargetArrow>();
        /// <summary>
        /// Written only through AddRevealedInformant, so a key is never replaced once present.
        /// </summary>
        public static Dictionary<byte, PlayerControl> RevealedPlayers     = new Dictionary<byte, PlayerControl>();
        /// <summary>
        /// Update adds ids here only for players it finds in RevealedPlayers, and removes them
        /// again when those players are seen alive.
        /// </summary>
        public static HashSet<byte> DeadRevealedPlayers            = new HashSet<byte>();

        /// <summary>
        /// Ties one arrow to the player it points at.
        /// </summary>
        public class TargetArrow
        {
            /// <summary>
            /// May be null; Update skips an entry whose Target is null, both when moving arrows and
            /// when choosing whether to flip them.
            /// </summary>
            public PlayerControl  Target;
            /// <summary>
            /// Created and set up by AddArrow; Update toggles its GameObject and sets its target
            /// position.
            /// </summary>
            public ArrowBehaviour Arrow;
        }

        /// <summary>
        /// Makes two passes. The first follows death and revival of tracked players and adds or
        /// removes the notice. The second shows, hides, aims and flips every arrow.
        /// </summary>
        public static void Update()
        {
            // The keys are copied first because RevealInformantProcess can call
            // AddRevealedInformant, and changing RevealedPlayers while enumerating its key view would
            // throw.
            List<byte> playerIds = RevealedPlayers.Keys.ToList();

            for (int i = 0; i < playerIds.Count; ++i)
            {
                PlayerControl target = null;

                if (RevealedPlayers.TryGetValue(playerIds[i], out target))
                {
                    // An entry with a null player or missing player data is skipped entirely, so
                    // it is neither counted dead nor revealed again.
                    if (target != null && target.PlayerDataNotNull())
                    {
                        if (target.IsDead())
                        {
                            if (!DeadRevealedPlayers.Contains(target.PlayerId))
                            {
                                DeadRevealedPlayers.Add(target.PlayerId);
                            }
                            // This only holds once every tracked player in RevealedPlayers is also in
                            // DeadRevealedPlayers, which means all of them are dead. The local impostor's
                            // notice with Id 998 is then taken off the task list.
                            if (RevealedPlayers.Count == DeadRevealedPlayers.Count)
                            {
                                // Worked example: RevealedPlayers holds ids 3 and 5. When 3 dies
                                // the counts are 2 and 1, so nothing happens. When 5 also dies
                                // they are 2 and 2, and the notice is removed. The check repeats
                                // on later calls while both stay dead, but it finds no task with
                                // Id 998 left to remove.
                                if (PlayerControl.LocalPlayer.PlayerDataNotNull())
                                {
                                    if (PlayerControl.LocalPlayer.IsImpostor())
                                    {
                                        if (PlayerControl.LocalPlayer.myTasks != null)
                                        {
                                            // RemoveAt shifts the later items down and the index still
                                            // advances, so the item right after a removed one is
                                            // not checked in this pass. A second entry with Id 998
                                            // sitting right behind the first would stay.
                                            for (int taskIndex = 0; taskIndex < PlayerControl.LocalPlayer.myTasks.Count; ++taskIndex)
                                            {
                                                if (PlayerControl.LocalPlayer.myTasks[taskIndex].Id == 998)
                                                {
                                                    PlayerControl.LocalPlayer.myTasks.RemoveAt(taskIndex);
                                                }
                                            }
                                        }
                                    }
                                }  
                            }                                                        
                        }
                        else
                        {
                            // A tracked player who was dead but is alive again runs the reveal
                            // once more, and is then dropped from DeadRevealedPlayers so it does not
                            // repeat every frame.
                            if (DeadRevealedPlayers.Contains(target.PlayerId))
                            {
                                // Traced on an impostor client: the notice was removed when all
                                // tracked players died, so no Id 998 task remains and the process
                                // inserts it again. AddRevealedInformant ignores the existing key,
                                // and AddArrow returns early because an arrow already points at
                                // this player.
                                RevealInformantProcess(target);
                                DeadRevealedPlayers.Remove(target.PlayerId);
                            }
                        }
                    }
                }
            }
            
            // The arrow pass runs for every arrow regardless of whether its target is still in
            // RevealedPlayers.
            for(int i = 0; i < Arrows.Count; ++i)
            {
                if (Arrows[i].Target != null)
                {
                    // Arrows are hidden while the target is dead or while a meeting or exile
                    // screen is up, and shown again as soon as none of these holds.
                    if (Arrows[i].Target.IsDead() || MeetingHud.Instance != null || ExileController.Instance != null)
                    {
                        Arrows[i].Arrow.gameObject.SetActive(false);
                    }
                    else
                    {
                        Arrows[i].Arrow.gameObject.SetActive(true);
                    }
                    // The target position is updated even while the arrow is hidden, so it points
                    // the right way when it is shown again.
                    Arrows[i].Arrow.target = Arrows[i].Target.transform.position;

                    // The sprite is flipped only when the z angle lies above 90 and at most 270.
                    // For example, 45 is not flipped, 180 is flipped, and 300 or exactly 0 fall
                    // through to not flipped.
                    if (Arrows[i].Arrow.transform.eulerAngles.z > 0         && Arrows[i].Arrow.transform.eulerAngles.z <= 90)
                    {
                        Arrows[i].Arrow.image.flipY = false;
                    }
                    else if (Arrows[i].Arrow.transform.eulerAngles.z > 90   && Arrows[i].Arrow.transform.eulerAngles.z <= 270)
                    {
                        Arrows[i].Arrow.image.flipY = true;
                    }
                    else
                    {
                        Arrows[i].Arrow.image.flipY = false;
                    }
                }
            }
        }

        /// <summary>
        /// Builds an arrow that follows targetPlayer and registers it in Arrows. A null player or a
        /// PlayerId that already has an arrow leaves Arrows unchanged.
        /// </summary>
        public static void AddArrow(PlayerControl targetPlayer)
        {
            if (targetPlayer != null)
            {
                // The duplicate check compares PlayerId and not object identity, and it skips
                // entries whose Target is null.
                for (int j = 0; j < Arrows.Count; ++j)
                {
                    if (Arrows[j].Target != null)
                    {
                        if (Arrows[j].Target.PlayerId == targetPlayer.PlayerId)
                        {
                            return;
                        }
                    }
                }

                // The arrow hangs under an extra parent object that is a child of the target
                // player's transform, so the arrow's own transform is separate from the player's.
                var arrowParent              = new GameObject("InformantArrowParent");
                arrowParent.transform.SetParent(targetPlayer.transform, false);
                
                var arrowObject     = new GameObject("InformantArrow");
                arrowObject.transform.SetParent(arrowParent.transform, false);
                
                var arrow                    = arrowObject.AddComponent<ArrowBehaviour>();
                                
                var arrowSpriteRenderer      = arrowObject.AddComponent<SpriteRenderer>();
                
                // ArrowBehaviour gets its image here, and Update later reads it to set flipY.
                arrow.image                  = arrowSpriteRenderer;
                
                arrowObject.layer   = 5;
                
                arrowSpriteRenderer.sprite   = CustomSprites.Sprites[SpriteName.Arrow];
                arrowSpriteRenderer.sortingOrder = -5;
                // The arrow takes the player renderer's material so that the two color properties
                // set below can be applied to it.
                arrowSpriteRenderer.material = targetPlayer.GetPlayerRenderer().material;

                // Both the back and body colors are set to CommsAnonymity.AnonymousColor, so the
                // arrow is drawn in that color and not in the target's own colors.
                arrowSpriteRenderer.material.SetColor("_BackColor", CommsAnonymity.AnonymousColor);
                arrowSpriteRenderer.material.SetColor("_BodyColor", CommsAnonymity.AnonymousColor);

                arrowSpriteRenderer.flipX = true;
                                
                Arrows.Add(new TargetArrow
                {
                    Target        = targetPlayer,
                    Arrow  = arrow
                });
            }
        }

        /// <summary>
        /// Only acts when SeeCrewmatesAfterTasks is on. The first pass labels every non-impostor
        /// player without a special role as a plain crewmate. The second pass labels each player of
        /// a crewmate-side custom role with that role's info.
        /// </summary>
        public static void RevealCrewmates()
        {
            if (CustomGameOptions.GetBoolFromReference(OptionReference.SeeCrewmatesAfterTasks))
            {
                for (int j = 0; j < PlayerControl.AllPlayerControls.Count; ++j)
                {
                    // Impostors are excluded here even if they have no special role, so they keep
                    // their current name.
                    if (PlayerControl.AllPlayerControls[j].PlayerDataNotNull() && CustomRoles.HasNoSpecialRole(PlayerControl.AllPlayerControls[j].PlayerId) && !PlayerControl.AllPlayerControls[j].IsImpostor())
                    {
                        PlayerControl.AllPlayerControls[j].SetupName(CustomRoles.CrewmateInfo);
                        // AddOriginalLook runs before the first write so that the player's entry
                        // in Disguises.OriginalLooks exists. The stored name is taken after SetupName,
                        // so it holds the updated name.
                        if (Disguises.OriginalLooks.ContainsKey(PlayerControl.AllPlayerControls[j].PlayerId))
                        {
                            Disguises.OriginalLooks[PlayerControl.AllPlayerControls[j].PlayerId].Name = PlayerControl.AllPlayerControls[j].GetPlayerName();
                            Disguises.OriginalLooks[PlayerControl.AllPlayerControls[j].PlayerId].NameColor    = CustomRoles.CrewmateInfo.Color;
                        }
                        else
                        {
                            Disguises.AddOriginalLook(PlayerControl.AllPlayerControls[j]);
                            Disguises.OriginalLooks[PlayerControl.AllPlayerControls[j].PlayerId].Name = PlayerControl.AllPlayerControls[j].GetPlayerName();
                            Disguises.OriginalLooks[PlayerControl.AllPlayerControls[j].PlayerId].NameColor = CustomRoles.CrewmateInfo.Color;
                        }
                    }
                }

                List<Role> roles = CustomRoles.Roles.Keys.ToList();

                for(int i = 0; i < roles.Count; ++i)
                {
                    CustomRoles.RoleEntry roleEntry = CustomRoles.Roles[roles[i]];

                    // Only roles whose info is marked as crewmate are revealed; other roles in the
                    // table are left untouched.
                    if (roleEntry.Info.IsCrewmate)
                    {
                        for (int j = 0; j < roleEntry.PlayerIds.Count; ++j)
                        {
                            // A stored PlayerId that no longer resolves to a player is skipped
                            // without error.
                            PlayerControl player = roleEntry.PlayerIds[j].GetPlayerById();

                            if (player != null)
                            {
                                player.SetupName(roleEntry.Info);
                                if (Disguises.OriginalLooks.ContainsKey(player.PlayerId))
                                {
                                    Disguises.OriginalLooks[player.PlayerId].Name = player.GetPlayerName();
                                    Disguises.OriginalLooks[player.PlayerId].NameColor = roleEntry.Info.Color;
                                }
                                else
                                {
                                    Disguises.AddOriginalLook(player);
                                    Disguises.OriginalLooks[player.PlayerId].Name = player.GetPlayerName();
                                    Disguises.OriginalLooks[player.PlayerId].NameColor = roleEntry.Info.Color;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This indexes Roles without first checking for the key, so the arsonist entry has to
        /// be present. RevealJester works the same way for the jester entry.
        /// </summary>
        public static void RevealArsonist()
        {
            if (CustomGameOptions.GetBoolFromReference(OptionReference.SeeArsonistAfterTasks))
            {
                for (int j = 0; j < CustomRoles.Roles[Role.Arsonist].PlayerIds.Count; ++j)
                {
                    // An id that no longer resolves to a player is skipped, while every other
                    // arsonist gets the role's name and color.
                    PlayerControl player = CustomRoles.Roles[Role.Arsonist].PlayerIds[j].GetPlayerById();

                    if (player != null)
                    {
                        player.SetupName(CustomRoles.Roles[Role.Arsonist].Info);
                        if (Disguises.OriginalLooks.ContainsKey(player.PlayerId))
                        {
                            Disguises.OriginalLooks[player.PlayerId].Name = player.GetPlayerName();
                            Disguises.OriginalLooks[player.PlayerId].NameColor    = CustomRoles.Roles[Role.Arsonist].Info.Color;
                        }
                        else
                        {
                            Disguises.AddOriginalLook(player);
                            Disguises.OriginalLooks[player.PlayerId].Name = player.GetPlayerName();
                            Disguises.OriginalLooks[player.PlayerId].NameColor    = CustomRoles.Roles[Role.Arsonist].Info.Color;
                        }
                    }
                }
            }
        }

        public static void RevealJester()
        {
            // Same steps as RevealArsonist, but gated by SeeJesterAfterTasks and using the jester
            // entry's info.
            if (CustomGameOptions.GetBoolFromReference(OptionReference.SeeJesterAfterTasks))
            {
                for (int j = 0; j < CustomRoles.Roles[Role.Jester].PlayerIds.Count; ++j)
                {
                    PlayerControl player = CustomRoles.Roles[Role.Jester].PlayerIds[j].GetPlayerById();

                    if (player != null)
                    {
                        player.SetupName(CustomRoles.Roles[Role.Jester].Info);
                        if (Disguises.OriginalLooks.ContainsKey(player.PlayerId))
                        {
                            Disguises.OriginalLooks[player.PlayerId].Name = player.GetPlayerName();
                            Disguises.OriginalLooks[player.PlayerId].NameColor    = CustomRoles.Roles[Role.Jester].Info.Color;
                        }
                        else
                        {
                            Disguises.AddOriginalLook(player);
                            Disguises.OriginalLooks[player.PlayerId].Name = player.GetPlayerName();
                            Disguises.OriginalLooks[player.PlayerId].NameColor    = CustomRoles.Roles[Role.Jester].Info.Color;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adding the same player twice is ignored, so a player is only counted once in RevealedPlayers.
        /// </summary>
        public static void AddRevealedInformant(PlayerControl refPlayer)
        {
            if (!RevealedPlayers.ContainsKey(refPlayer.PlayerId))
            {
                RevealedPlayers.Add(refPlayer.PlayerId, refPlayer);
            }
        }

        /// <summary>
        /// Starts a reveal only if ImpostorNotified is on, the player is not yet in RevealedPlayers
        /// and remainingTasks has fallen to the threshold. With a threshold of 2, remainingTasks 3
        /// does nothing, while 2 or 0 runs the process. On the informant's own client the player is
        /// not added to RevealedPlayers, so there the Id 998 check in the process is what stops the
        /// notice from being added twice.
        /// </summary>
        public static void RevealInformant(PlayerControl refPlayer, int remainingTasks)
        {
            if (CustomGameOptions.GetBoolFromReference(OptionReference.ImpostorNotified))
            {
                if (!RevealedPlayers.ContainsKey(refPlayer.PlayerId))
                {
                    if (remainingTasks <= CustomGameOptions.GetValueFromReference(OptionReference.TasksLeftWhenImpostorsNotified))
                    {
                        RevealInformantProcess(refPlayer);
                    }
                }
            }
        }

        /// <summary>
        /// Has three outcomes. If refPlayer is the local player, that player gets the revealed
        /// notice. If the local player is an impostor, refPlayer is renamed, tracked and possibly
        /// given an arrow. In any other case nothing happens.
        /// </summary>
        private static void RevealInformantProcess(PlayerControl refPlayer)
        {
            if (refPlayer.IsLocalPlayer())
            {
                // A task with Id 998 already in the list means the notice is present, so the new
                // one is not created.
                bool showNotice = true;

                if (PlayerControl.LocalPlayer != null)
                {
                    if (PlayerControl.LocalPlayer.myTasks != null)
                    {
                        for (int i = 0; i < PlayerControl.LocalPlayer.myTasks.Count; ++i)
                        {
                            if (PlayerControl.LocalPlayer.myTasks[i].Id == 998)
                            {
                                showNotice = false;
                            }
                        }
                    }
                }
                
                if (showNotice)
                {
                    var revealedText = new GameObject("RevealedText").AddComponent<ImportantTextTask>();
                    // The notice gets Id 998 before it is inserted, which is the Id that the
                    // duplicate checks here and the removal in Update look for.
                    revealedText.GJAPPOMNAIO(998);
                    revealedText.transform.SetParent(refPlayer.transform, false);

                    revealedText.Text = "[FF0000FF]YOU ARE REVEALED!\n[FFFFFFFF]";

                    // Inserting at index 0 puts the notice above all other tasks.
                    refPlayer.myTasks.Insert(0, revealedText);
                }
            }
            else if (PlayerControl.LocalPlayer.IsImpostor())
            {
                // refPlayer is renamed with the informant role's info, and the stored original
                // look receives the same name and color.
                refPlayer.SetupName(CustomRoles.Roles[Role.Informant].Info);
                if (Disguises.OriginalLooks.ContainsKey(refPlayer.PlayerId))
                {
                    Disguises.OriginalLooks[refPlayer.PlayerId].Name = refPlayer.GetPlayerName();
                    Disguises.OriginalLooks[refPlayer.PlayerId].NameColor    = CustomRoles.Roles[Role.Informant].Info.Color;
                }
                else
                {
                    Disguises.AddOriginalLook(refPlayer);
                    Disguises.OriginalLooks[refPlayer.PlayerId].Name = refPlayer.GetPlayerName();
                    Disguises.OriginalLooks[refPlayer.PlayerId].NameColor = CustomRoles.Roles[Role.Informant].Info.Color;
                }

                // The notice is suppressed whenever any task with Id 998 is present, including one
                // that was added earlier by this same branch.
                bool showNotice            = true;

                if (PlayerControl.LocalPlayer.PlayerDataNotNull())
                {
                    if (PlayerControl.LocalPlayer.IsImpostor())
                    {
                        if (PlayerControl.LocalPlayer.myTasks != null)
                        {
                            for (int i = 0; i < PlayerControl.LocalPlayer.myTasks.Count; ++i)
                            {
                                if (PlayerControl.LocalPlayer.myTasks[i].Id == 998)
                                {
                                    showNotice = false;
                                }
                            }
                        }
                    }
                }

                if (showNotice)
                {
                    var informantRevealedText = new GameObject("InformantRevealedText").AddComponent<ImportantTextTask>();
                    informantRevealedText.GJAPPOMNAIO(998);
                    informantRevealedText.transform.SetParent(PlayerControl.LocalPlayer.transform, false);

                    informantRevealedText.Text  = "[FF0000FF]AN INFORMANT HAS BEEN REVEALED!\n[FFFFFFFF]";

                    PlayerControl.LocalPlayer.myTasks.Insert(0, informantRevealedText);
                }
                // Tracking starts only here, after the rename, so Update can follow this player's
                // death and revival from now on.
                AddRevealedInformant(refPlayer);

                // The arrow is optional, and AddArrow ignores a player who already has one.
                if (CustomGameOptions.GetBoolFromReference(OptionReference.ShowInformantArrows))
                {
                    RoleReveals.AddArrow(refPlayer);
                }
            }
        }

        /// <summary>
        /// Renames every impostor with ImpostorInfo and gives the local player one notice with Id
        /// 997. It checks no option of its own before renaming, but it still adds arrows only when
        /// ShowInformantArrows is on.
        /// </summary>
        public static void RevealImpostors()
        {
            for (int j = 0; j < PlayerControl.AllPlayerControls.Count; ++j)
            {
                if (PlayerControl.AllPlayerControls[j].PlayerDataNotNull() && PlayerControl.AllPlayerControls[j].IsImpostor())
                {
                    PlayerControl.AllPlayerControls[j].SetupName(CustomRoles.ImpostorInfo);
                    if (Disguises.OriginalLooks.ContainsKey(PlayerControl.AllPlayerControls[j].PlayerId))
                    {
                        Disguises.OriginalLooks[PlayerControl.AllPlayerControls[j].PlayerId].Name  = PlayerControl.AllPlayerControls[j].GetPlayerName();
                        Disguises.OriginalLooks[PlayerControl.AllPlayerControls[j].PlayerId].NameColor     = CustomRoles.ImpostorInfo.Color;
                    }
                    else
                    {
                        Disguises.AddOriginalLook(PlayerControl.AllPlayerControls[j]);
                        Disguises.OriginalLooks[PlayerControl.AllPlayerControls[j].PlayerId].Name  = PlayerControl.AllPlayerControls[j].GetPlayerName();
                        Disguises.OriginalLooks[PlayerControl.AllPlayerControls[j].PlayerId].NameColor     = CustomRoles.ImpostorInfo.Color;
                    }



                    if (PlayerControl.LocalPlayer != null)
                    {
                        if (PlayerControl.LocalPlayer.myTasks != null)
                        {
                            bool noticeShown = false;

                            // The loop stops at the first Id 997 task. The search runs once per
                            // impostor, so only the first impostor processed adds the notice.
                            for (int i = 0; i < PlayerControl.LocalPlayer.myTasks.Count; ++i)
                            {
                                if (PlayerControl.LocalPlayer.myTasks[i].Id == 997)
                                {
                                    noticeShown = true;
                                    break;
                                }
                            }

                            if (!noticeShown)
                            {
                                var informantInformedText = new GameObject("InformantInformedText").AddComponent<ImportantTextTask>();
                                // Id 997 is separate from the 998 used by the informant notices,
                                // so the two kinds of notice do not block or remove each other.
                                informantInformedText.GJAPPOMNAIO(997);
                                informantInformedText.transform.SetParent(PlayerControl.LocalPlayer.transform, false);

                                informantInformedText.Text = "[FF0000FF]YOU ARE NOW INFORMED!\n[FFFFFFFF]";

                                PlayerControl.LocalPlayer.myTasks.Insert(0, informantInformedText);
                            }
                        }
                    }


                    // Arrows here point at the impostors and not at the informant, and each
                    // impostor gets at most one.
                    if (CustomGameOptions.GetBoolFromReference(OptionReference.ShowInformantArrows))
                    {
                        RoleReveals.AddArrow(PlayerControl.AllPlayerControls[j]);
                    }
                }
            }
            // The local player is added to RevealedPlayers even when no impostor was found. Update
            // then tracks the local player, and if that player dies and is seen alive again, the
            // reveal process runs for them.
            AddRevealedInformant(PlayerControl.LocalPlayer);
        }

        /// <summary>
        /// Only the three collections are emptied. Renamed players and the stored OriginalLooks
        /// entries are left as they are.
        /// </summary>
        public static void Reset()
        {
            RevealedPlayers.Clear();
            DeadRevealedPlayers.Clear();
            Arrows.Clear();
        }
    }
}
