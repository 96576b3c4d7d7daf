/*
 * Meeting-screen patches that track whether a meeting is open, clear round objects when a meeting
 * begins, and rebuild coloured name tags on every update. The CoIntro prefix removes decoys,
 * disguises and gadgets and calls ArsonistState.ShowDeadPlayers. Start and Close set InMeeting and
 * reset LoverHeartsAdded. Each Update postfix clears the shared voteAreaRoles queue and refills it
 * from the local player's roles and the Informant rules. It then adds lover hearts until one has
 * been added this meeting. Finally it writes the queued colours, or during comms anonymity writes
 * names directly. Once the meeting reaches Results, it only cuts names back to their first line.
 */
using HarmonyLib;
using TownOfImpostors;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TownOfImpostors.Workers
{
    public static class MeetingHudPatches
    {
        /// <summary>
        /// True from the Start prefix until the Close postfix.
        /// </summary>
        public static bool InMeeting = false;
        /// <summary>
        /// Reset on both Start and Close, so every meeting tries to add hearts afresh.
        /// </summary>
        public static bool LoverHeartsAdded = false;

        /// <summary>
        /// Holds the vote areas to colour during one Update. It is cleared before each refill, so
        /// entries from earlier frames never carry over.
        /// </summary>
        private static List<VoteAreaRole> voteAreaRoles = new List<VoteAreaRole>();

        /// <summary>
        /// A prefix on CoIntro, so decoys, disguises and gadgets are removed before the intro's own
        /// code runs.
        /// </summary>
        [HarmonyPatch(typeof(MeetingHud), nameof(MeetingHud.CoIntro))]
        public static class MeetingHudCoIntroPatch
        {
            public static void Prefix()
            {
                Wrappers.DecoyManager.DestroyAllDecoys();
                Wrappers.Disguises.ClearAllDisguises();
                Common.OperativeGadgets.ClearAllGadgets();
                Wrappers.ArsonistState.ShowDeadPlayers();
            }
        }

        [HarmonyPatch(typeof(MeetingHud), nameof(MeetingHud.Start))]
        public static class MeetingHudStartPatch
        {
            /// <summary>
            /// Set before MeetingHud.Start's own code runs, so later Update calls already see
            /// InMeeting as true.
            /// </summary>
            public static void Prefix()
            {
                InMeeting = true;
                LoverHeartsAdded = false;
            }
        }

        [HarmonyPatch(typeof(MeetingHud), nameof(MeetingHud.Close))]
        public static class MeetingHudClosePatch
        {
            /// <summary>
            /// A postfix, so InMeeting stays true until Close has finished.
            /// </summary>
            public static void Postfix()
            {
                InMeeting = false;
                LoverHeartsAdded = false;
            }
        }

        [HarmonyPatch(typeof(MeetingHud), nameof(MeetingHud.Update))]
        public static class MeetingHudUpdatePatch
        {
            /// <summary>
            /// Queues tags from the Informant rules: what a revealed local Informant may see, and
            /// whether impostors see the Informant. It only appends to voteAreaRoles; the Postfix
            /// writes the colours.
            /// </summary>
            private static void InformantUpdateMeetingHud(MeetingHud __instance)
            {
                if (Workers.CustomGameOptions.GetBoolFromReference(Common.OptionReference.HighlightNamesInMeetings))
                {
                    // The local Informant only sees roles once it has an entry in RevealedPlayers.
                    if (PlayerControl.LocalPlayer != null && Composer.CustomRoles.IsInformant(PlayerControl.LocalPlayer.PlayerId) && Queues.RoleReveals.RevealedPlayers.ContainsKey(PlayerControl.LocalPlayer.PlayerId))
                    {
                        // Every vote area is paired with every player. Each pair whose names match
                        // can queue one tag, so a name shared by two players queues a tag for
                        // each.
                        for (int x = 0; x < __instance.DHCOPOOJCLN.Count; x++)
                        {
                            for (int y = 0; y < PlayerControl.AllPlayerControls.Count; y++)
                            {
                                // Names are compared after line breaks are removed from both
                                // sides. The double negation is simply an equality test.
                                if (!(Queues.Utils.RemoveLineBreakFromName(__instance.DHCOPOOJCLN[x].NameText.Text) != Queues.Utils.RemoveLineBreakFromName(PlayerControl.AllPlayerControls[y].nameText.Text)))
                                {
                                    if (PlayerControl.AllPlayerControls[y] != null)
                                    {
                                        // The branches are tried in order and only the first that
                                        // fits queues a tag, so the impostor check wins over the
                                        // Jester, Arsonist and other-role checks.
                                        if (Common.PlayerExtensions.PlayerDataNotNull(PlayerControl.AllPlayerControls[y]) && Common.PlayerExtensions.IsImpostor(PlayerControl.AllPlayerControls[y]))
                                        {
                                            voteAreaRoles.Add(new VoteAreaRole { VoteArea = __instance.DHCOPOOJCLN[x], Role = Composer.CustomRoles.ImpostorInfo });
                                        }
                                        else if (Composer.CustomRoles.IsJester(PlayerControl.AllPlayerControls[y].PlayerId))
                                        {
                                            if (Workers.CustomGameOptions.GetBoolFromReference(Common.OptionReference.SeeJesterAfterTasks))
                                            {
                                                voteAreaRoles.Add(new VoteAreaRole { VoteArea = __instance.DHCOPOOJCLN[x], Role = Composer.CustomRoles.Roles[Queues.Role.Jester].Info });
                                            }
                                        }
                                        else if (Composer.CustomRoles.IsArsonist(PlayerControl.AllPlayerControls[y].PlayerId))
                                        {
                                            if (Workers.CustomGameOptions.GetBoolFromReference(Common.OptionReference.SeeArsonistAfterTasks))
                                            {
                                                voteAreaRoles.Add(new VoteAreaRole { VoteArea = __instance.DHCOPOOJCLN[x], Role = Composer.CustomRoles.Roles[Queues.Role.Arsonist].Info });
                                            }
                                        }
                                        else if (Workers.CustomGameOptions.GetBoolFromReference(Common.OptionReference.SeeCrewmatesAfterTasks))
                                        {
                                            Queues.Role role = Composer.CustomRoles.GetRole(PlayerControl.AllPlayerControls[y].PlayerId);
                                            // An Impostor result is skipped. Crewmate falls back to
                                            // the plain tag colour.
                                            if (role != Queues.Role.Crewmate && role != Queues.Role.Impostor)
                                            {
                                                // Any other role uses its own entry; for example, a
                                                // Sheriff's tag takes Roles[Sheriff].Info.
                                                voteAreaRoles.Add(new VoteAreaRole { VoteArea = __instance.DHCOPOOJCLN[x], Role = Composer.CustomRoles.Roles[role].Info });
                                            }
                                            else if (role == Queues.Role.Crewmate)
                                            {
                                                voteAreaRoles.Add(new VoteAreaRole { VoteArea = __instance.DHCOPOOJCLN[x], Role = Composer.CustomRoles.CrewmateInfo });
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The other side of the Informant pass: impostors can be shown which player is
                    // the Informant, once that Informant has a RevealedPlayers entry.
                    if (Workers.CustomGameOptions.GetBoolFromReference(Common.OptionReference.ImpostorNotified))
                    {
                        // This block sits outside the local-Informant check, so it runs for any
                        // local player while HighlightNamesInMeetings is on. Only a local impostor
                        // passes this test.
                        if (Common.PlayerExtensions.PlayerDataNotNull(PlayerControl.LocalPlayer) && Common.PlayerExtensions.IsImpostor(PlayerControl.LocalPlayer))
                        {
                            for (int u = 0; u < __instance.DHCOPOOJCLN.Count; u++)
                            {
                                for (int a = 0; a < PlayerControl.AllPlayerControls.Count; a++)
                                {
                                    // Every Informant that has a RevealedPlayers entry is marked,
                                    // not just the first one found.
                                    if (PlayerControl.AllPlayerControls[a] != null && Composer.CustomRoles.IsInformant(PlayerControl.AllPlayerControls[a].PlayerId) && Queues.RoleReveals.RevealedPlayers.ContainsKey(PlayerControl.AllPlayerControls[a].PlayerId))
                                    {
                                        if (Queues.Utils.RemoveLineBreakFromName(__instance.DHCOPOOJCLN[u].NameText.Text) == Queues.Utils.RemoveLineBreakFromName(PlayerControl.AllPlayerControls[a].nameText.Text))
                                        {
                                            voteAreaRoles.Add(new VoteAreaRole { VoteArea = __instance.DHCOPOOJCLN[u], Role = Composer.CustomRoles.Roles[Queues.Role.Informant].Info });
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Queues tags for each role the local player holds, and for Sheriffs when ShowSheriff
            /// is on. Another holder of a shown role is tagged only if SameRolesKnowEachOther is on
            /// or ShowSheriff applies to that Sheriff; the local player is always tagged in its own
            /// role. For example, if a role is held by players 2 and 5 and player 2 is viewing with
            /// SameRolesKnowEachOther off, only player 2's name is coloured.
            /// </summary>
            public static void UpdateMeetingHud(MeetingHud __instance)
            {
                // The keys are copied first and each entry is read again with TryGetValue, so a
                // key that has no entry at lookup time is skipped instead of throwing.
                List<Queues.Role> keys = Composer.CustomRoles.Roles.Keys.ToList();
                for (int v = 0; v < keys.Count; v++)
                {
                    if (Composer.CustomRoles.Roles.TryGetValue(keys[v], out Composer.CustomRoles.RoleEntry roleEntry))
                    {
                        // With ShowSheriff on, the Sheriff role is processed for every viewer, not
                        // just for Sheriffs.
                        if (roleEntry.PlayerIds.Contains(PlayerControl.LocalPlayer.PlayerId) || (Workers.CustomGameOptions.GetBoolFromReference(Common.OptionReference.ShowSheriff) && keys[v] == Queues.Role.Sheriff))
                        {
                            List<PlayerControl> players = new List<PlayerControl>();
                            for (int w = 0; w < roleEntry.PlayerIds.Count; w++)
                            {
                                // Any id that resolves to null is skipped by the null test in the
                                // name match below.
                                players.Add(Queues.Utils.GetPlayerById(roleEntry.PlayerIds[w]));
                            }

                            for (int x = 0; x < players.Count; x++)
                            {
                                for (int y = 0; y < __instance.DHCOPOOJCLN.Count; y++)
                                {
                                    if (players[x] != null && Queues.Utils.RemoveLineBreakFromName(__instance.DHCOPOOJCLN[y].NameText.Text) == Queues.Utils.RemoveLineBreakFromName(players[x].nameText.Text))
                                    {
                                        if ((Workers.CustomGameOptions.GetBoolFromReference(Common.OptionReference.SameRolesKnowEachOther) || (Workers.CustomGameOptions.GetBoolFromReference(Common.OptionReference.ShowSheriff) && Composer.CustomRoles.IsSheriff(players[x].PlayerId))) || Common.PlayerExtensions.IsLocalPlayer(players[x]))
                                        {
                                            voteAreaRoles.Add(new VoteAreaRole { VoteArea = __instance.DHCOPOOJCLN[y], Role = roleEntry.Info });
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Wraps each queued name in its colour tag and a closing white tag. For example, "Ann"
            /// with ColorHex FF0000FF becomes "[FF0000FF]Ann[FFFFFFFF]". A vote area queued twice
            /// gets nested tags, and the entry applied last is outermost.
            /// </summary>
            private static void UpdatePlayerVoteAreas()
            {
                for (int m = 0; m < voteAreaRoles.Count; m++)
                {
                    voteAreaRoles[m].VoteArea.NameText.Text = "[" + voteAreaRoles[m].Role.ColorHex + "]" + voteAreaRoles[m].VoteArea.NameText.Text + "[FFFFFFFF]";
                }
            }

            /// <summary>
            /// Matches each vote area against GetPlayerNameWithoutRole and adds a heart for every
            /// lover found. If no lover matches, LoverHeartsAdded stays false and the next update
            /// tries again.
            /// </summary>
            private static void AddLoverHearts(MeetingHud __instance)
            {
                if (__instance.DHCOPOOJCLN.Count > 0)
                {
                    for (int z = 0; z < __instance.DHCOPOOJCLN.Count; z++)
                    {
                        for (int a = 0; a < PlayerControl.AllPlayerControls.Count; a++)
                        {
                            if ((Queues.Utils.RemoveLineBreakFromName(__instance.DHCOPOOJCLN[z].NameText.Text) == Common.PlayerExtensions.GetPlayerNameWithoutRole(PlayerControl.AllPlayerControls[a]) && Composer.CustomRoles.IsLover(PlayerControl.AllPlayerControls[a].PlayerId)))
                            {
                                PluginLog.Log.LogMessage("Added Lover Icon");
                                // One heart is created per matching lover, each on its own vote
                                // area.
                                Composer.LoversManager.CreateLoverIconInVoteArea(__instance.DHCOPOOJCLN[z]);
                                LoverHeartsAdded = true;
                            }
                        }
                    }
                }   
            }

            public static void Postfix(MeetingHud __instance)
            {
                if (MeetingHud.Instance != null)
                {
                    // In the Results state no tags are queued. Every name keeps only the text
                    // before its first '\n', so "Ann\nextra" becomes "Ann".
                    if (MeetingHud.Instance.MJMOOPLLNPO == MeetingHud.DDMMMDGMFIK.Results)
                    {
                        for (int r = 0; r < __instance.DHCOPOOJCLN.Count; r++)
                        {
                            __instance.DHCOPOOJCLN[r].NameText.Text = __instance.DHCOPOOJCLN[r].NameText.Text.Split(new char[] { '\n' })[0];
                        }
                    }
                    else
                    {
                        __instance.gameObject.layer = 5;

                        // Clearing here limits the queue to this update's matches. The two passes
                        // below then append in order, and that order decides how tags nest.
                        voteAreaRoles.Clear();

                        UpdateMeetingHud(__instance);

                        InformantUpdateMeetingHud(__instance);

                        if (!LoverHeartsAdded)
                        {
                            // Hearts appear only for a local player who is a lover, and only while
                            // LoversExist reports true.
                            if (Composer.CustomRoles.IsLover(PlayerControl.LocalPlayer.PlayerId) && Composer.CustomRoles.LoversExist())
                            {
                                AddLoverHearts(__instance);
                            }
                        }

                        // When CommsAnonymity.IsActive is set, the queued colours are not applied. Only the
                        // local player's own name is coloured and every other name is reset to its
                        // name without role.
                        if (Workers.CommsAnonymity.IsActive)
                        {
                            if (__instance.DHCOPOOJCLN.Count > 0)
                            {
                                for (int s = 0; s < __instance.DHCOPOOJCLN.Count; s++)
                                {
                                    for (int a = 0; a < PlayerControl.AllPlayerControls.Count; a++)
                                    {
                                        if (Queues.Utils.RemoveLineBreakFromName(__instance.DHCOPOOJCLN[s].NameText.Text) == Common.PlayerExtensions.GetPlayerNameWithoutRole(PlayerControl.AllPlayerControls[a]) && Common.PlayerExtensions.PlayerDataNotNull(PlayerControl.AllPlayerControls[a]))
                                        {
                                            if (Common.PlayerExtensions.IsLocalPlayer(PlayerControl.AllPlayerControls[a]))
                                            {
                                                if (Composer.CustomRoles.HasNoSpecialRole(PlayerControl.AllPlayerControls[a].PlayerId))
                                                {
                                                    if (Common.PlayerExtensions.IsImpostor(PlayerControl.AllPlayerControls[a]))
                                                    {
                                                        // A player with no special role gets the impostor or
                                                        // plain colour, because Roles holds only
                                                        // special roles.
                                                        __instance.DHCOPOOJCLN[s].NameText.Text = "[" + Composer.CustomRoles.ImpostorInfo.ColorHex + "]" + Common.PlayerExtensions.GetPlayerName(PlayerControl.AllPlayerControls[a]) + "[FFFFFFFF]";
                                                    }
                                                    else
                                                    {
                                                        __instance.DHCOPOOJCLN[s].NameText.Text = "[" + Composer.CustomRoles.CrewmateInfo.ColorHex + "]" + Common.PlayerExtensions.GetPlayerName(PlayerControl.AllPlayerControls[a]) + "[FFFFFFFF]";
                                                    }
                                                }
                                                else
                                                {
                                                    // A special role's colour comes from Roles through
                                                    // GetRole; a local Sheriff, for example, gets
                                                    // Roles[Sheriff].Info.ColorHex around GetPlayerName.
                                                    __instance.DHCOPOOJCLN[s].NameText.Text = "[" + Composer.CustomRoles.Roles[Composer.CustomRoles.GetRole(PlayerControl.AllPlayerControls[a].PlayerId)].Info.ColorHex + "]" + Common.PlayerExtensions.GetPlayerName(PlayerControl.AllPlayerControls[a]) + "[FFFFFFFF]";
                                                }
                                            }
                                            else
                                            {
                                                // Other players' names are set to their role-free
                                                // name, which replaces any tag written earlier.
                                                __instance.DHCOPOOJCLN[s].NameText.Text = Common.PlayerExtensions.GetPlayerNameWithoutRole(PlayerControl.AllPlayerControls[a]);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Outside anonymity, the tags queued in this update by
                            // UpdateMeetingHud and InformantUpdateMeetingHud are written onto the
                            // names.
                            UpdatePlayerVoteAreas();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pairs one vote area with the role info whose ColorHex colours its name text.
        /// </summary>
        public class VoteAreaRole
        {
            public PlayerVoteArea VoteArea;
            public Composer.CustomRoles.RoleInfo Role;
        }
    }
}
