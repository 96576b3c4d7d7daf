/*
 * Adjusts the role-reveal intro for the local player. The prefix on MDIMNFHLFBN.MoveNext runs
 * before each step and cuts yourTeam down to the local player alone for Jester and Arsonist. The
 * postfix then sets up the name. Players with no special role get the default impostor or crewmate
 * info. Everyone else takes the title, colours, description and name from the first matching
 * CustomRoles.Roles entry. When the Lovers modifier is on and lovers exist, a lover gets the
 * partner's icon and a love line in ImpostorText, which replaces the text for no-role players and
 * is appended otherwise.
 */
using HarmonyLib;
using System.Linq;
using TownOfImpostors.Common;
using TownOfImpostors.Composer;
using TownOfImpostors.Queues;
using TownOfImpostors.Workers;
using static IntroCutscene;

namespace TownOfImpostors.Wrappers
{
    public static class IntroPatches
    {
        [HarmonyPatch(typeof(MDIMNFHLFBN), nameof(MDIMNFHLFBN.MoveNext))]
        public static class IntroCutscenePatch
        {
            /// <summary>
            /// Runs before every MoveNext call. Clearing and re-adding each time keeps yourTeam at
            /// a single entry.
            /// </summary>
            public static void Prefix(MDIMNFHLFBN __instance)
            {
                if (CustomRoles.IsJester(PlayerControl.LocalPlayer.PlayerId))
                {
                    __instance.yourTeam.Clear();
                    __instance.yourTeam.Add(PlayerControl.LocalPlayer);
                }
                // A player who is both Jester and Arsonist ends up with the same single-entry
                // team.
                if (CustomRoles.IsArsonist(PlayerControl.LocalPlayer.PlayerId))
                {
                    __instance.yourTeam.Clear();
                    __instance.yourTeam.Add(PlayerControl.LocalPlayer);
                }
            }

            public static void Postfix(MDIMNFHLFBN __instance)
            {
                // Players with no special role get the default name setup: ImpostorInfo for
                // impostors, CrewmateInfo for everyone else.
                if (CustomRoles.HasNoSpecialRole(PlayerControl.LocalPlayer.PlayerId))
                {
                    if (PlayerControl.LocalPlayer.IsImpostor())
                    {
                        PlayerControl.LocalPlayer.SetupName(CustomRoles.ImpostorInfo);
                    }
                    else
                    {
                        PlayerControl.LocalPlayer.SetupName(CustomRoles.CrewmateInfo);
                    }
                }
                else
                {
                    // Keys are copied before the search. The first role whose PlayerIds holds the
                    // local player sets the title, colors, subtitle and name, and then the loop
                    // stops.
                    var roleKeys = CustomRoles.Roles.Keys.ToList();
                    for (int i = 0; i < roleKeys.Count; i++)
                    {
                        CustomRoles.RoleEntry role = null;
                        if (CustomRoles.Roles.TryGetValue(roleKeys[i], out role))
                        {
                            if (role.PlayerIds.Contains(PlayerControl.LocalPlayer.PlayerId))
                            {
                                __instance.__4__this.Title.Text = role.Info.Name;
                                __instance.__4__this.Title.Color = role.Info.Color;
                                // The background bar takes the role colour through its material's
                                // _Color property.
                                __instance.__4__this.BackgroundBar.material.SetColor("_Color", role.Info.Color);
                                __instance.__4__this.ImpostorText.Text = role.Info.Description;
                                PlayerControl.LocalPlayer.SetupName(role.Info);
                                break;
                            }
                        }
                    }
                }
                if (CustomGameOptions.GetBoolFromReference(OptionReference.LoversModifier) && CustomRoles.LoversExist())
                {
                    if (CustomRoles.IsLover(PlayerControl.LocalPlayer.PlayerId))
                    {
                        PlayerControl lover = CustomRoles.GetLover(PlayerControl.LocalPlayer.PlayerId);
                        // ImpostorText is forced active, opaque white and enabled before the love
                        // line is written into it.
                        __instance.__4__this.ImpostorText.gameObject.SetActive(true);
                        __instance.__4__this.ImpostorText.Color = new UnityEngine.Color(1f, 1f, 1f, 1f);
                        __instance.__4__this.ImpostorText.enabled = true;

                        LoversManager.CreateLoverIcon(lover);
                        if (CustomRoles.HasNoSpecialRole(PlayerControl.LocalPlayer.PlayerId))
                        {
                            // With no special role, ImpostorText is replaced outright, and the
                            // leading newline leaves its first line blank.
                            __instance.__4__this.ImpostorText.Text = "\n[" + CustomRoles.Modifiers[ModifierType.Lovers].ColorHex + "]You are in love with[FFFFFFFF] " + lover.name;
                        }
                        else
                        {
                            // Otherwise the love line is appended below the role description set
                            // above.
                            __instance.__4__this.ImpostorText.Text += "\n[" + CustomRoles.Modifiers[ModifierType.Lovers].ColorHex + "]You are in love with[FFFFFFFF] " + lover.name;
                        }
                    }
                }
            }
        }
    }
}
