/*
 * Changes end-of-game state for Jester, Arsonist and Lovers before the EndGameManager method
 * patched as BIGANIAENKO runs, then restyles its banner afterwards. The prefix checks Jester, then
 * Arsonist, then Lovers. A Jester or Arsonist win replaces DIJKKMDMDCM.BDGOKPKHCNB with a new list
 * holding only that player and returns at once; a loss removes that player's entry by name. The
 * postfix checks the same win flags in the same order and takes WinText and the background bar
 * colour from the role or modifier table of the first win it finds.
 */
using System.Collections.Generic;
using HarmonyLib;
using TownOfImpostors.Common;
using TownOfImpostors.Wrappers;
using UnityEngine;

namespace TownOfImpostors.Composer
{
    public static class EndGamePatches
    {
        [HarmonyPatch(typeof(EndGameManager), "BIGANIAENKO")]
        public static class EndGameManagerSetupPatch
        {
            /// <summary>
            /// Order matters here. A Jester win returns before the Arsonist and Lovers blocks run,
            /// so if both the Jester and Arsonist flags are set, only the Jester's entry is kept.
            /// </summary>
            public static void Prefix()
            {
                if (Workers.CustomGameOptions.GetBoolFromReference(OptionReference.JesterToggle) && Workers.JesterState.JesterInfo != null)
                {
                    if (Workers.JesterState.JesterWon)
                    {
                        // The list is replaced rather than cleared, then holds one KBEBEPNGKOD
                        // built from the Jester's player info. NAGLJKKDGEM and EBGJMGKCIFN get the
                        // fixed values shown.
                        DIJKKMDMDCM.BDGOKPKHCNB = new Il2CppSystem.Collections.Generic.List<KBEBEPNGKOD>();
                        DIJKKMDMDCM.NAGLJKKDGEM = JBJHCLOILBF.ImpostorByVote;
                        DIJKKMDMDCM.EBGJMGKCIFN = KAPJFCMEBJE.None;
                        DIJKKMDMDCM.BDGOKPKHCNB.Add(new KBEBEPNGKOD(Workers.JesterState.JesterInfo));
                        return;
                    }
                    else
                    {
                        // On a Jester loss, the first entry whose GEDNCGBDPKC equals the Jester's
                        // player name is removed. The break ends the loop right after the Remove,
                        // so the shifted indices are never read.
                        for (int i = 0; i < DIJKKMDMDCM.BDGOKPKHCNB.Count; i++)
                        {
                            if (DIJKKMDMDCM.BDGOKPKHCNB[i].GEDNCGBDPKC == PlayerExtensions.GetPlayerName(Workers.JesterState.JesterInfo))
                            {
                                DIJKKMDMDCM.BDGOKPKHCNB.Remove(DIJKKMDMDCM.BDGOKPKHCNB[i]);
                                break;
                            }
                        }
                    }
                }
                
                // Follows the Jester pattern with different NAGLJKKDGEM and EBGJMGKCIFN values. It
                // runs only if no Jester win returned earlier.
                if (Workers.CustomGameOptions.GetBoolFromReference(OptionReference.ArsonistToggle) && ArsonistState.ArsonistInfo != null)
                {
                    if (ArsonistState.ArsonistWon)
                    {
                        DIJKKMDMDCM.BDGOKPKHCNB = new Il2CppSystem.Collections.Generic.List<KBEBEPNGKOD>();
                        DIJKKMDMDCM.NAGLJKKDGEM = JBJHCLOILBF.ImpostorByKill;
                        DIJKKMDMDCM.EBGJMGKCIFN = KAPJFCMEBJE.Shown;
                        DIJKKMDMDCM.BDGOKPKHCNB.Add(new KBEBEPNGKOD(ArsonistState.ArsonistInfo));
                        return;
                    }
                    else
                    {
                        for (int i = 0; i < DIJKKMDMDCM.BDGOKPKHCNB.Count; i++)
                        {
                            if (DIJKKMDMDCM.BDGOKPKHCNB[i].GEDNCGBDPKC == PlayerExtensions.GetPlayerName(ArsonistState.ArsonistInfo))
                            {
                                DIJKKMDMDCM.BDGOKPKHCNB.Remove(DIJKKMDMDCM.BDGOKPKHCNB[i]);
                                break;
                            }
                        }
                    }
                }

                // Unlike the two roles above, a Lovers loss removes nothing. A win replaces the
                // list with entries for both lovers.
                if (Workers.CustomGameOptions.GetBoolFromReference(OptionReference.LoversModifier))
                {
                    if (LoversManager.LoversWin)
                    {
                        DIJKKMDMDCM.BDGOKPKHCNB = new Il2CppSystem.Collections.Generic.List<KBEBEPNGKOD>();
                        DIJKKMDMDCM.NAGLJKKDGEM = JBJHCLOILBF.HumansByVote;
                        DIJKKMDMDCM.EBGJMGKCIFN = KAPJFCMEBJE.None;
                        DIJKKMDMDCM.BDGOKPKHCNB.Add(new KBEBEPNGKOD(LoversManager.Lover1Info));
                        DIJKKMDMDCM.BDGOKPKHCNB.Add(new KBEBEPNGKOD(LoversManager.Lover2Info));
                    }
                }
            }

            /// <summary>
            /// Each win branch returns after styling, so the Jester takes precedence over the
            /// Arsonist and the Arsonist over the Lovers, the same order as the prefix.
            /// </summary>
            public static void Postfix(EndGameManager __instance)
            {
                if (Workers.CustomGameOptions.GetBoolFromReference(OptionReference.JesterToggle))
                {
                    if (Workers.JesterState.JesterWon)
                    {
                        __instance.WinText.Text = "Jester Wins";
                        // The text and the background bar share the colour from the Jester's entry
                        // in the Roles table.
                        __instance.WinText.Color = CustomRoles.Roles[Queues.Role.Jester].Info.Color;
                        __instance.BackgroundBar.material.color = CustomRoles.Roles[Queues.Role.Jester].Info.Color;
                        return;
                    }
                }

                if (Workers.CustomGameOptions.GetBoolFromReference(OptionReference.ArsonistToggle))
                {
                    if (ArsonistState.ArsonistWon)
                    {
                        __instance.WinText.Text = "Arsonist Wins";
                        // The Arsonist's colour is likewise read from its Roles entry and used for
                        // both the text and the bar.
                        __instance.WinText.Color = CustomRoles.Roles[Queues.Role.Arsonist].Info.Color;
                        __instance.BackgroundBar.material.color = CustomRoles.Roles[Queues.Role.Arsonist].Info.Color;
                        return;
                    }
                }

                if (Workers.CustomGameOptions.GetBoolFromReference(OptionReference.LoversModifier))
                {
                    if (LoversManager.LoversWin)
                    {
                        __instance.WinText.Text = "Lovers Win";
                        // The Lovers colour comes from Modifiers, the modifier table, not from the
                        // role table Roles.
                        __instance.WinText.Color = CustomRoles.Modifiers[ModifierType.Lovers].Color;
                        __instance.BackgroundBar.material.color = CustomRoles.Modifiers[ModifierType.Lovers].Color;
                    }
                }
            }
        }
    }
}
