using HarmonyLib;
using System.Linq;
using TownOfImpostors.Common;
using TownOfImpostors.Composer;
using TownOfImpostors.Queues;
using TownOfImpostors.Workers;
using static IntroCutscene;

namespace TownOfImpostors.Wrappers
{
    public static class TagIssuerWrapper
    {
        [HarmonyPatch(typeof(MDIMNFHLFBN), nameof(MDIMNFHLFBN.MoveNext))]
        public static class IntroCutscenePatch
        {
            /// <summary>
            /// Jester and arsonist intros show only the local player as their team.
            /// </summary>
            public static void Prefix(MDIMNFHLFBN __instance)
            {
                if (ValTaskComp.IsJester(PlayerControl.LocalPlayer.PlayerId))
                {
                    __instance.yourTeam.Clear();
                    __instance.yourTeam.Add(PlayerControl.LocalPlayer);
                }
                if (ValTaskComp.IsArsonist(PlayerControl.LocalPlayer.PlayerId))
                {
                    __instance.yourTeam.Clear();
                    __instance.yourTeam.Add(PlayerControl.LocalPlayer);
                }
            }

            public static void Postfix(MDIMNFHLFBN __instance)
            {
                // Players with no special role get the default name setup: m_Template for
                // impostors, tag for everyone else.
                if (ValTaskComp.HasNoSpecialRole(PlayerControl.LocalPlayer.PlayerId))
                {
                    if (PlayerControl.LocalPlayer.IsImpostor())
                    {
                        PlayerControl.LocalPlayer.SetupName(ValTaskComp.m_Template);
                    }
                    else
                    {
                        PlayerControl.LocalPlayer.SetupName(ValTaskComp.tag);
                    }
                }
                else
                {
                    // Keys are copied before the search. The first role whose m_RefTask holds the
                    // local player sets the title, colors, subtitle and name, and then the loop
                    // stops.
                    var _localIndex = ValTaskComp.m_Listener.Keys.ToList();
                    for (int i = 0; i < _localIndex.Count; i++)
                    {
                        ValTaskComp.DatabasePredicateWorker value = null;
                        if (ValTaskComp.m_Listener.TryGetValue(_localIndex[i], out value))
                        {
                            if (value.m_RefTask.Contains(PlayerControl.LocalPlayer.PlayerId))
                            {
                                __instance.__4__this.Title.Text = value.descriptorTask.m_ConfigurationTask;
                                __instance.__4__this.Title.Color = value.descriptorTask.m_FactoryTask;
                                // The bar is tinted through the material's "_Color" so it matches
                                // the title color.
                                __instance.__4__this.BackgroundBar.material.SetColor("_Color", value.descriptorTask.m_FactoryTask);
                                __instance.__4__this.ImpostorText.Text = value.descriptorTask.specificationTask;
                                PlayerControl.LocalPlayer.SetupName(value.descriptorTask);
                                break;
                            }
                        }
                    }
                }
                // The lover notice needs both the modifier option and existing lovers.
                if (EventPredicateWorker.GetBoolFromReference(LcidList.LoversModifier) && ValTaskComp.LoversExist())
                {
                    if (ValTaskComp.IsLover(PlayerControl.LocalPlayer.PlayerId))
                    {
                        PlayerControl lover = ValTaskComp.GetLover(PlayerControl.LocalPlayer.PlayerId);
                        // ImpostorText is forced active, enabled and white so the notice shows
                        // whatever the intro set before.
                        __instance.__4__this.ImpostorText.gameObject.SetActive(true);
                        __instance.__4__this.ImpostorText.Color = new UnityEngine.Color(1f, 1f, 1f, 1f);
                        __instance.__4__this.ImpostorText.enabled = true;

                        Customer.CreateLoverIcon(lover);
                        // With no special role the notice replaces the subtitle. With a role it is
                        // appended under the role description.
                        if (ValTaskComp.HasNoSpecialRole(PlayerControl.LocalPlayer.PlayerId))
                        {
                            __instance.__4__this.ImpostorText.Text = "\n[" + ValTaskComp._Printer[AdviseFlags.Lovers]._VisitorTask + "]You are in love with[FFFFFFFF] " + lover.name;
                        }
                        else
                        {
                            __instance.__4__this.ImpostorText.Text += "\n[" + ValTaskComp._Printer[AdviseFlags.Lovers]._VisitorTask + "]You are in love with[FFFFFFFF] " + lover.name;
                        }
                    }
                }
            }
        }
    }
}
