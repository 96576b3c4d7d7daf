using TownOfImpostors.Common;
using UnityEngine;
using TownOfImpostors.Composer;
using TownOfImpostors.Queues;
using static TownOfImpostors.Composer.CustomRoles;

namespace TownOfImpostors.Workers;

/// <summary>
/// Static tables for the settings menu. The static constructor fills them from CustomRoles, so
/// CustomRoles's tables must already hold every Role and ModifierType key used below, or
/// the type initializer throws.
/// </summary>
public static class EventPredicateWorker
{
    /// <summary>
    /// Not read or written by any code in this class.
    /// </summary>
    public static int m_RequestPredicate = 0;

    /// <summary>
    /// Highest tab page index. SetMaxHudPage fills it in. It starts at 0 and only ever grows.
    /// </summary>
    public static int _ObjectPredicate = 0;

    /// <summary>
    /// Tab pages. Each entry's _VisitorIssuer equals its array position (0..14), so an index can
    /// address a page directly and SetMaxHudPage ends at 14.
    /// </summary>
    public static ListenerIssuer[] m_MapPredicate;

    /// <summary>
    /// Modifier entries. Each one points at its enable toggle and its chance option by LcidList
    /// key, so both keys must also exist in m_MessagePredicate.
    /// </summary>
    public static AnnotationIssuer[] m_BroadcasterPredicate;

    /// <summary>
    /// Every game option. Each key is found with a linear scan, and the first match wins, so a
    /// duplicate _ThreadIssuer would hide the later entry.
    /// </summary>
    public static CollectionPredicateQueue[] m_MessagePredicate;

    static EventPredicateWorker()
    {
        // The declared size must equal the number of initializers, or the build fails. Adding a
        // tab means raising the 15 and giving the new entry the next _VisitorIssuer.
        m_MapPredicate = new ListenerIssuer[15]
        {
            new ListenerIssuer
            {
                // m_TagIssuer is the same colour as m_TemplateIssuer, written as RRGGBBAA hex. For
                // example, "FFFFFFFF" is 255/255 = 1 on each channel, and "707070FF" is 112/255 ≈
                // 0.44 for each of R, G and B, with alpha 1. Keep the two fields in step.
                m_PrinterIssuer = CallbackPredicateWorker.Settings,
                m_TagIssuer = "FFFFFFFF",
                m_TemplateIssuer = new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f),
                _VisitorIssuer = 0,
                _StateIssuer = true,
                _FacadeIssuer = "SET"
            },
            new ListenerIssuer
            {
                m_PrinterIssuer = CallbackPredicateWorker.Summary,
                m_TagIssuer = "FFFFFFFF",
                m_TemplateIssuer = new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f),
                _VisitorIssuer = 1,
                _StateIssuer = true,
                _FacadeIssuer = "SUM"
            },
            new ListenerIssuer
            {
                m_PrinterIssuer = CallbackPredicateWorker.General,
                m_TagIssuer = "707070FF",
                m_TemplateIssuer = new Color(112f / 255f, 112f / 255f, 112f / 255f, 255f / 255f),
                _VisitorIssuer = 2,
                _FacadeIssuer = "GEN"
            },
            new ListenerIssuer
            {
                m_PrinterIssuer = CallbackPredicateWorker.Modifiers,
                m_TagIssuer = "707070FF",
                m_TemplateIssuer = new Color(112f / 255f, 112f / 255f, 112f / 255f, 255f / 255f),
                _VisitorIssuer = 3,
                creatorIssuer = true,
                _FacadeIssuer = "MOD"
            },
            new ListenerIssuer
            {
                m_PrinterIssuer = CallbackPredicateWorker.Sheriff,
                m_TagIssuer = CustomRoles.Roles[Role.Sheriff].Info.ColorHex,
                m_TemplateIssuer = CustomRoles.Roles[Role.Sheriff].Info.Color,
                _VisitorIssuer = 4,
                _FacadeIssuer = "SRF",
                m_AlgoIssuer = CustomRoles.Roles[Role.Sheriff].Info
            },
            new ListenerIssuer
            {
                m_PrinterIssuer = CallbackPredicateWorker.Doctor,
                m_TagIssuer = CustomRoles.Roles[Role.Doctor].Info.ColorHex,
                m_TemplateIssuer = CustomRoles.Roles[Role.Doctor].Info.Color,
                _VisitorIssuer = 5,
                _FacadeIssuer = "DOC",
                m_AlgoIssuer = CustomRoles.Roles[Role.Doctor].Info
            },
            new ListenerIssuer
            {
                m_PrinterIssuer = CallbackPredicateWorker.Impostor,
                m_TagIssuer = CustomRoles.ImpostorInfo.ColorHex,
                m_TemplateIssuer = CustomRoles.ImpostorInfo.Color,
                _VisitorIssuer = 6,
                _FacadeIssuer = "IMP"
            },
            new ListenerIssuer
            {
                m_PrinterIssuer = CallbackPredicateWorker.Jester,
                m_TagIssuer = CustomRoles.Roles[Role.Jester].Info.ColorHex,
                m_TemplateIssuer = CustomRoles.Roles[Role.Jester].Info.Color,
                _VisitorIssuer = 7,
                _FacadeIssuer = "JES",
                m_AlgoIssuer = CustomRoles.Roles[Role.Jester].Info
            },
            new ListenerIssuer
            {
                m_PrinterIssuer = CallbackPredicateWorker.Agent,
                m_TagIssuer = CustomRoles.Roles[Role.Agent].Info.ColorHex,
                m_TemplateIssuer = CustomRoles.Roles[Role.Agent].Info.Color,
                _VisitorIssuer = 8,
                _FacadeIssuer = "AGT",
                m_AlgoIssuer = CustomRoles.Roles[Role.Agent].Info
            },
            new ListenerIssuer
            {
                m_PrinterIssuer = CallbackPredicateWorker.Detective,
                m_TagIssuer = CustomRoles.Roles[Role.Detective].Info.ColorHex,
                m_TemplateIssuer = CustomRoles.Roles[Role.Detective].Info.Color,
                _VisitorIssuer = 9,
                _FacadeIssuer = "DEC",
                m_AlgoIssuer = CustomRoles.Roles[Role.Detective].Info
            },
            new ListenerIssuer
            {
                m_PrinterIssuer = CallbackPredicateWorker.Plumber,
                m_TagIssuer = CustomRoles.Roles[Role.Plumber].Info.ColorHex,
                m_TemplateIssuer = CustomRoles.Roles[Role.Plumber].Info.Color,
                _VisitorIssuer = 10,
                _FacadeIssuer = "PLU",
                m_AlgoIssuer = CustomRoles.Roles[Role.Plumber].Info
            },
            new ListenerIssuer
            {
                m_PrinterIssuer = CallbackPredicateWorker.Arsonist,
                m_TagIssuer = CustomRoles.Roles[Role.Arsonist].Info.ColorHex,
                m_TemplateIssuer = CustomRoles.Roles[Role.Arsonist].Info.Color,
                _VisitorIssuer = 11,
                _FacadeIssuer = "ARS",
                m_AlgoIssuer = CustomRoles.Roles[Role.Arsonist].Info
            },
            new ListenerIssuer
            {
                m_PrinterIssuer = CallbackPredicateWorker.Informant,
                m_TagIssuer = CustomRoles.Roles[Role.Informant].Info.ColorHex,
                m_TemplateIssuer = CustomRoles.Roles[Role.Informant].Info.Color,
                _VisitorIssuer = 12,
                _FacadeIssuer = "INF",
                m_AlgoIssuer = CustomRoles.Roles[Role.Informant].Info
            },
            new ListenerIssuer
            {
                m_PrinterIssuer = CallbackPredicateWorker.Trickster,
                m_TagIssuer = CustomRoles.Roles[Role.Trickster].Info.ColorHex,
                m_TemplateIssuer = CustomRoles.Roles[Role.Trickster].Info.Color,
                _VisitorIssuer = 13,
                _FacadeIssuer = "TKR",
                m_AlgoIssuer = CustomRoles.Roles[Role.Trickster].Info
            },
            new ListenerIssuer
            {
                m_PrinterIssuer = CallbackPredicateWorker.Operative,
                m_TagIssuer = CustomRoles.Roles[Role.Operative].Info.ColorHex,
                m_TemplateIssuer = CustomRoles.Roles[Role.Operative].Info.Color,
                _VisitorIssuer = 14,
                _FacadeIssuer = "OPE",
                m_AlgoIssuer = CustomRoles.Roles[Role.Operative].Info
            }
        };

        // The only modifier. registryIssuer is the enable toggle key and m_StubIssuer is the
        // chance key. Both resolve to entries in the Modifiers section below.
        m_BroadcasterPredicate = new AnnotationIssuer[1]
        {
            new AnnotationIssuer
            {
                // The same label text that the Modifiers option strings wrap in colour tags.
                policyIssuer = "Lovers",
                registryIssuer = LcidList.LoversModifier,
                m_StubIssuer = LcidList.LoversModifierChance,
                roleIssuer = CustomRoles.Modifiers[ModifierType.Lovers].Color,
                m_ProxyIssuer = CustomRoles.Modifiers[ModifierType.Lovers].ColorHex
            }
        };

        // The declared size must match the number of initializers exactly. 7 General + 3 Modifiers
        // + 7 Sheriff + 8 Doctor + 13 Impostor + 7 Jester + 8 Agent + 8 Detective + 2 Plumber + 6
        // Arsonist + 9 Informant + 6 Trickster + 11 Operative = 95. Adding or removing an option
        // means updating this count.
        m_MessagePredicate = new CollectionPredicateQueue[95]
        {
            // General Tab
            new CollectionPredicateQueue
            {
                // tokenIssuer and m_SpecificationIssuer start out equal in every entry. The
                // lookups below read only m_SpecificationIssuer. Toggle entries use 0 or 1, and
                // only exactly 1 reads as true. Percentage entries leave m_RefIssuer and
                // systemIssuer at 0. Number and NumberCD entries set the range with m_RefIssuer
                // (low) and systemIssuer (high), and move by _ProccesorIssuer, which is 2.5 when
                // not set. For example, Sheriff Kill Cooldown runs 5..120 in 2.5 steps: (120 − 5)
                // / 2.5 = 46 steps, so 47 values. Values are held in a byte, so every stored value
                // must fit in 0..255.
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.CustomRoleOnEject,
                observerIssuer = "Custom Role Eject Confirmation",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.General
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 0,
                m_SpecificationIssuer = 0,
                _ThreadIssuer = LcidList.SameRolesKnowEachOther,
                observerIssuer = "Same Roles Know Each Other",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.General
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.CommsSabotageAnonymous,
                observerIssuer = "Comms Sabotage Causes Anonymity",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.General
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.GhostsUseCrewmateVision,
                observerIssuer = "Ghosts Use Crewmate Vision",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.General
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 0,
                m_SpecificationIssuer = 0,
                _ThreadIssuer = LcidList.ImpostorsCanKillEachOther,
                observerIssuer = "Impostors Can Kill Each Other",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.General
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 0,
                m_SpecificationIssuer = 0,
                _ThreadIssuer = LcidList.GameContinuesWithArsonist,
                observerIssuer = "Game Continues With Arsonist",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.General
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 0,
                m_SpecificationIssuer = 0,
                _ThreadIssuer = LcidList.DisableBodyReporting,
                observerIssuer = "Disable Body Reporting",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.General
            },
            // Modifiers

            new CollectionPredicateQueue
            {
                tokenIssuer = 100,
                m_SpecificationIssuer = 100,
                _ThreadIssuer = LcidList.LoversModifierChance,
                observerIssuer = "% [FF5EDCFF]Lovers[FFFFFFFF] Modifier Chance",
                _StrategyIssuer = OptionType.Percentage,
                _DescriptorIssuer = CallbackPredicateWorker.Modifiers
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 0,
                m_SpecificationIssuer = 0,
                _ThreadIssuer = LcidList.LoversModifier,
                observerIssuer = "Enable [FF5EDCFF]Lovers[FFFFFFFF] Modifier",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Modifiers
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.LoversDieTogether,
                observerIssuer = "[FF5EDCFF]Lovers[FFFFFFFF] Die Together",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Modifiers
            },
            // Sheriff
            new CollectionPredicateQueue
            {
                tokenIssuer = 100,
                m_SpecificationIssuer = 100,
                _ThreadIssuer = LcidList.SheriffChance,
                observerIssuer = "% Sheriff Chance",
                _StrategyIssuer = OptionType.Percentage,
                _DescriptorIssuer = CallbackPredicateWorker.Sheriff
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.SheriffCount,
                observerIssuer = "# Max Sheriff Count",
                _StrategyIssuer = OptionType.Number,
                _DescriptorIssuer = CallbackPredicateWorker.Sheriff,
                m_RefIssuer = 0,
                systemIssuer = 10
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 25,
                m_SpecificationIssuer = 25,
                _ThreadIssuer = LcidList.SheriffKillCooldown,
                observerIssuer = "Sheriff Kill Cooldown",
                _StrategyIssuer = OptionType.NumberCD,
                _DescriptorIssuer = CallbackPredicateWorker.Sheriff,
                m_RefIssuer = 5,
                systemIssuer = 120
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 0,
                m_SpecificationIssuer = 0,
                _ThreadIssuer = LcidList.ShowSheriff,
                observerIssuer = "Show Sheriff",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Sheriff
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.SheriffCanKillNonImpostors,
                observerIssuer = "Innocent Target Also Dies",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Sheriff
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.CanKillJester,
                observerIssuer = "Jester Is Enemy",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Sheriff
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.CanKillArsonist,
                observerIssuer = "Arsonist Is Enemy",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Sheriff
            },
            // Doctor
            new CollectionPredicateQueue
            {
                tokenIssuer = 100,
                m_SpecificationIssuer = 100,
                _ThreadIssuer = LcidList.DoctorChance,
                observerIssuer = "% Doctor Chance",
                _StrategyIssuer = OptionType.Percentage,
                _DescriptorIssuer = CallbackPredicateWorker.Doctor
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.DoctorCount,
                observerIssuer = "# Max Doctor Count",
                _StrategyIssuer = OptionType.Number,
                _DescriptorIssuer = CallbackPredicateWorker.Doctor,
                m_RefIssuer = 0,
                systemIssuer = 10
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 30,
                m_SpecificationIssuer = 30,
                _ThreadIssuer = LcidList.DoctorReviveCooldown,
                observerIssuer = "Doctor Revive Cooldown",
                _StrategyIssuer = OptionType.NumberCD,
                _DescriptorIssuer = CallbackPredicateWorker.Doctor,
                m_RefIssuer = 5,
                systemIssuer = 120
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 0,
                m_SpecificationIssuer = 0,
                _ThreadIssuer = LcidList.DoctorReviveTime,
                observerIssuer = "Doctor Revive Time",
                _StrategyIssuer = OptionType.NumberCD,
                _DescriptorIssuer = CallbackPredicateWorker.Doctor,
                m_RefIssuer = 0,
                systemIssuer = 15,
                _ProccesorIssuer = 0.5f
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 0,
                m_SpecificationIssuer = 0,
                _ThreadIssuer = LcidList.CooldownOnFailedRevive,
                observerIssuer = "Start Cooldown On Failed Revives",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Doctor
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.DoctorDragAndDrop,
                observerIssuer = "Doctor Drag And Drop Ability",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Doctor
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.MedbayReviveOnly,
                observerIssuer = "Medbay Revive Only",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Doctor
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 0,
                m_SpecificationIssuer = 0,
                _ThreadIssuer = LcidList.LoseRoleOnRevive,
                observerIssuer = "Crewmates Lose Role On Revive",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Doctor
            },

            // Impostor
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.DragAndDropAbility,
                observerIssuer = "Enable Drag And Drop Ability",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Impostor
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.CanVentWithBody,
                observerIssuer = "Can Vent With Body",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Impostor
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.DisguiseAbility,
                observerIssuer = "Enable Disguise Ability",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Impostor
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 15,
                m_SpecificationIssuer = 15,
                _ThreadIssuer = LcidList.DisguiseCooldown,
                observerIssuer = "Disguise Cooldown",
                _StrategyIssuer = OptionType.NumberCD,
                _DescriptorIssuer = CallbackPredicateWorker.Impostor,
                m_RefIssuer = 5,
                systemIssuer = 120
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 10,
                m_SpecificationIssuer = 10,
                _ThreadIssuer = LcidList.DisguiseDuration,
                observerIssuer = "Disguise Duration",
                _StrategyIssuer = OptionType.NumberCD,
                _DescriptorIssuer = CallbackPredicateWorker.Impostor,
                m_RefIssuer = 5,
                systemIssuer = 120
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.DisposeBodyAbility,
                observerIssuer = "Enable Dispose Body Ability",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Impostor
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 30,
                m_SpecificationIssuer = 30,
                _ThreadIssuer = LcidList.DisposeBodyCooldown,
                observerIssuer = "Dispose Body Cooldown",
                _StrategyIssuer = OptionType.NumberCD,
                _DescriptorIssuer = CallbackPredicateWorker.Impostor,
                m_RefIssuer = 5,
                systemIssuer = 120
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.DecoyAbility,
                observerIssuer = "Enable Decoy Ability",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Impostor
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 10,
                m_SpecificationIssuer = 10,
                _ThreadIssuer = LcidList.DecoyCooldown,
                observerIssuer = "Decoy Cooldown",
                _StrategyIssuer = OptionType.NumberCD,
                _DescriptorIssuer = CallbackPredicateWorker.Impostor,
                m_RefIssuer = 1,
                systemIssuer = 60,
                _ProccesorIssuer = 1
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 30,
                m_SpecificationIssuer = 30,
                _ThreadIssuer = LcidList.DecoyDuration,
                observerIssuer = "Decoy Duration",
                _StrategyIssuer = OptionType.NumberCD,
                _DescriptorIssuer = CallbackPredicateWorker.Impostor,
                m_RefIssuer = 1,
                systemIssuer = 60,
                _ProccesorIssuer = 1
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.DecoySwapAbility,
                observerIssuer = "Enable Decoy Swap Ability",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Impostor
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 5,
                m_SpecificationIssuer = 5,
                _ThreadIssuer = LcidList.DecoySwapCooldown,
                observerIssuer = "Decoy Swap Cooldown",
                _StrategyIssuer = OptionType.NumberCD,
                _DescriptorIssuer = CallbackPredicateWorker.Impostor,
                m_RefIssuer = 1,
                systemIssuer = 60,
                _ProccesorIssuer = 1
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.ImpostorComms,
                observerIssuer = "Enable Impostor Messaging",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Impostor
            },

            // Jester
            new CollectionPredicateQueue
            {
                tokenIssuer = 100,
                m_SpecificationIssuer = 100,
                _ThreadIssuer = LcidList.JesterChance,
                observerIssuer = "% Jester Chance",
                _StrategyIssuer = OptionType.Percentage,
                _DescriptorIssuer = CallbackPredicateWorker.Jester
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.JesterToggle,
                observerIssuer = "Enable Jester",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Jester
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.JesterCanFixSabotages,
                observerIssuer = "Jester Can Fix Sabotages",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Jester
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 0,
                m_SpecificationIssuer = 0,
                _ThreadIssuer = LcidList.JesterWinsFromSheriffKill,
                observerIssuer = "Jester Wins From Sheriff Kill",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Jester
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 0,
                m_SpecificationIssuer = 0,
                _ThreadIssuer = LcidList.JesterBloodyFootprints,
                observerIssuer = "Jester Bloody Footprints Ability",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Jester
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 0,
                m_SpecificationIssuer = 0,
                _ThreadIssuer = LcidList.JesterBodyDrag,
                observerIssuer = "Jester Body Drag Ability",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Jester
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 0,
                m_SpecificationIssuer = 0,
                _ThreadIssuer = LcidList.JesterCanUseVents,
                observerIssuer = "Jester Can Use Vents",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Jester
            },
            // Agent
            new CollectionPredicateQueue
            {
                tokenIssuer = 100,
                m_SpecificationIssuer = 100,
                _ThreadIssuer = LcidList.AgentChance,
                observerIssuer = "% Agent Chance",
                _StrategyIssuer = OptionType.Percentage,
                _DescriptorIssuer = CallbackPredicateWorker.Agent
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.AgentCount,
                observerIssuer = "# Max Agent Count",
                _StrategyIssuer = OptionType.Number,
                _DescriptorIssuer = CallbackPredicateWorker.Agent,
                m_RefIssuer = 0,
                systemIssuer = 10
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 5,
                m_SpecificationIssuer = 5,
                _ThreadIssuer = LcidList.AgentTechCooldown,
                observerIssuer = "Agent Tech Cooldown",
                _StrategyIssuer = OptionType.NumberCD,
                _DescriptorIssuer = CallbackPredicateWorker.Agent,
                m_RefIssuer = 1,
                systemIssuer = 30,
                _ProccesorIssuer = 0.5f
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.AgentAdminMapUseToggle,
                observerIssuer = "Can Use Admin Map",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Agent
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.AgentCameraUseToggle,
                observerIssuer = "Can Use Cameras",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Agent
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.AgentDoorLogsUseToggle,
                observerIssuer = "Can Use Door Logs",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Agent
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.AgentVitalsUseToggle,
                observerIssuer = "Can Use Vitals",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Agent
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 0,
                m_SpecificationIssuer = 0,
                _ThreadIssuer = LcidList.AgentShareCooldown,
                observerIssuer = "Agent Abilities Share Cooldown",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Agent
            },

            // Detective
            new CollectionPredicateQueue
            {
                tokenIssuer = 100,
                m_SpecificationIssuer = 100,
                _ThreadIssuer = LcidList.DetectiveChance,
                observerIssuer = "% Detective Chance",
                _StrategyIssuer = OptionType.Percentage,
                _DescriptorIssuer = CallbackPredicateWorker.Detective
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.DetectiveCount,
                observerIssuer = "# Max Detective Count",
                _StrategyIssuer = OptionType.Number,
                _DescriptorIssuer = CallbackPredicateWorker.Detective,
                m_RefIssuer = 0,
                systemIssuer = 10
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 10,
                m_SpecificationIssuer = 10,
                _ThreadIssuer = LcidList.FootprintDuration,
                observerIssuer = "Footprint Duration",
                _StrategyIssuer = OptionType.NumberCD,
                _DescriptorIssuer = CallbackPredicateWorker.Detective,
                m_RefIssuer = 5,
                systemIssuer = 30
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.AnonymousFootprints,
                observerIssuer = "Anonymous Footprints",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Detective
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.ExtraInformationOnReport,
                observerIssuer = "Extra Information On Report",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Detective
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.KillersLeaveBloodyPrints,
                observerIssuer = "Killers Leave Bloody Prints",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Detective
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 5,
                m_SpecificationIssuer = 5,
                _ThreadIssuer = LcidList.BloodyPrintsDuration,
                observerIssuer = "Bloody Prints Duration",
                _StrategyIssuer = OptionType.NumberCD,
                _DescriptorIssuer = CallbackPredicateWorker.Detective,
                m_RefIssuer = 2.5f,
                systemIssuer = 30
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.DisguisedFootprints,
                observerIssuer = "Disguised Footprints",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Detective
            },

            // Plumber
            new CollectionPredicateQueue
            {
                tokenIssuer = 100,
                m_SpecificationIssuer = 100,
                _ThreadIssuer = LcidList.PlumberChance,
                observerIssuer = "% Plumber Chance",
                _StrategyIssuer = OptionType.Percentage,
                _DescriptorIssuer = CallbackPredicateWorker.Plumber
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.PlumberCount,
                observerIssuer = "# Max Plumber Count",
                _StrategyIssuer = OptionType.Number,
                _DescriptorIssuer = CallbackPredicateWorker.Plumber,
                m_RefIssuer = 0,
                systemIssuer = 10
            },

            // Arsonist
            new CollectionPredicateQueue
            {
                tokenIssuer = 100,
                m_SpecificationIssuer = 100,
                _ThreadIssuer = LcidList.ArsonistChance,
                observerIssuer = "% Arsonist Chance",
                _StrategyIssuer = OptionType.Percentage,
                _DescriptorIssuer = CallbackPredicateWorker.Arsonist
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.ArsonistToggle,
                observerIssuer = "Enable Arsonist",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Arsonist
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 5,
                m_SpecificationIssuer = 5,
                _ThreadIssuer = LcidList.ArsonistDouseTime,
                observerIssuer = "Douse Time",
                _StrategyIssuer = OptionType.NumberCD,
                _DescriptorIssuer = CallbackPredicateWorker.Arsonist,
                m_RefIssuer = 0,
                systemIssuer = 15,
                _ProccesorIssuer = 0.5f
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.ArsonistCanFixSabotages,
                observerIssuer = "Arsonist Can Fix Sabotages",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Arsonist
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 0,
                m_SpecificationIssuer = 0,
                _ThreadIssuer = LcidList.ArsonistMustRefuel,
                observerIssuer = "Arsonist Must Refuel",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Arsonist
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 3,
                m_SpecificationIssuer = 3,
                _ThreadIssuer = LcidList.ArsonistDouseCount,
                observerIssuer = "# Douses Stored",
                _StrategyIssuer = OptionType.Number,
                _DescriptorIssuer = CallbackPredicateWorker.Arsonist,
                m_RefIssuer = 1,
                systemIssuer = 9
            },

            // Informant
            new CollectionPredicateQueue
            {
                tokenIssuer = 100,
                m_SpecificationIssuer = 100,
                _ThreadIssuer = LcidList.InformantChance,
                observerIssuer = "% Informant Chance",
                _StrategyIssuer = OptionType.Percentage,
                _DescriptorIssuer = CallbackPredicateWorker.Informant
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.InformantCount,
                observerIssuer = "# Max Informant Count",
                _StrategyIssuer = OptionType.Number,
                _DescriptorIssuer = CallbackPredicateWorker.Informant,
                m_RefIssuer = 0,
                systemIssuer = 10
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.ImpostorNotified,
                observerIssuer = "Impostors Are Notified",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Informant
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.TasksLeftWhenImpostorsNotified,
                observerIssuer = "Tasks Left When Impostors Notified",
                _StrategyIssuer = OptionType.Number,
                _DescriptorIssuer = CallbackPredicateWorker.Informant,
                m_RefIssuer = 0,
                systemIssuer = 10
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 0,
                m_SpecificationIssuer = 0,
                _ThreadIssuer = LcidList.ShowInformantArrows,
                observerIssuer = "Show Arrows (Informants And Impostors)",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Informant
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 0,
                m_SpecificationIssuer = 0,
                _ThreadIssuer = LcidList.SeeJesterAfterTasks,
                observerIssuer = "See Jester After Tasks",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Informant
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 0,
                m_SpecificationIssuer = 0,
                _ThreadIssuer = LcidList.SeeArsonistAfterTasks,
                observerIssuer = "See Arsonist After Tasks",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Informant
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 0,
                m_SpecificationIssuer = 0,
                _ThreadIssuer = LcidList.SeeCrewmatesAfterTasks,
                observerIssuer = "See Crewmate Roles After Tasks",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Informant
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.HighlightNamesInMeetings,
                observerIssuer = "Highlight Names In Meetings",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Informant
            },

            // Trickster
            new CollectionPredicateQueue
            {
                tokenIssuer = 100,
                m_SpecificationIssuer = 100,
                _ThreadIssuer = LcidList.TricksterChance,
                observerIssuer = "% Trickster Chance",
                _StrategyIssuer = OptionType.Percentage,
                _DescriptorIssuer = CallbackPredicateWorker.Trickster
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.TricksterCount,
                observerIssuer = "# Max Trickster Count",
                _StrategyIssuer = OptionType.Number,
                _DescriptorIssuer = CallbackPredicateWorker.Trickster,
                m_RefIssuer = 0,
                systemIssuer = 10
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 10,
                m_SpecificationIssuer = 10,
                _ThreadIssuer = LcidList.TricksterDecoyCooldown,
                observerIssuer = "Trickster Decoy Cooldown",
                _StrategyIssuer = OptionType.NumberCD,
                _DescriptorIssuer = CallbackPredicateWorker.Trickster,
                m_RefIssuer = 1,
                systemIssuer = 60,
                _ProccesorIssuer = 1
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 30,
                m_SpecificationIssuer = 30,
                _ThreadIssuer = LcidList.TricksterDecoyDuration,
                observerIssuer = "Trickster Decoy Duration",
                _StrategyIssuer = OptionType.NumberCD,
                _DescriptorIssuer = CallbackPredicateWorker.Trickster,
                m_RefIssuer = 1,
                systemIssuer = 60,
                _ProccesorIssuer = 1
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.TricksterSwapAbility,
                observerIssuer = "Enable Trickster Swap Ability",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Trickster
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 5,
                m_SpecificationIssuer = 5,
                _ThreadIssuer = LcidList.TricksterSwapCooldown,
                observerIssuer = "Trickster Swap Cooldown",
                _StrategyIssuer = OptionType.NumberCD,
                _DescriptorIssuer = CallbackPredicateWorker.Trickster,
                m_RefIssuer = 1,
                systemIssuer = 60,
                _ProccesorIssuer = 1
            },

            // Operative
            new CollectionPredicateQueue
            {
                tokenIssuer = 100,
                m_SpecificationIssuer = 100,
                _ThreadIssuer = LcidList.OperativeChance,
                observerIssuer = "% Operative Chance",
                _StrategyIssuer = OptionType.Percentage,
                _DescriptorIssuer = CallbackPredicateWorker.Operative
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.OperativeCount,
                observerIssuer = "# Max Operative Count",
                _StrategyIssuer = OptionType.Number,
                _DescriptorIssuer = CallbackPredicateWorker.Operative,
                m_RefIssuer = 0,
                systemIssuer = 10
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 2,
                m_SpecificationIssuer = 2,
                _ThreadIssuer = LcidList.OperativeTrackerCharges,
                observerIssuer = "# Max Tracker Storage",
                _StrategyIssuer = OptionType.Number,
                _DescriptorIssuer = CallbackPredicateWorker.Operative,
                m_RefIssuer = 0,
                systemIssuer = 5
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 15,
                m_SpecificationIssuer = 15,
                _ThreadIssuer = LcidList.OperativeTrackerDuration,
                observerIssuer = "Tracker Duration",
                _StrategyIssuer = OptionType.NumberCD,
                _DescriptorIssuer = CallbackPredicateWorker.Operative,
                m_RefIssuer = 5,
                systemIssuer = 60,
                _ProccesorIssuer = 1.0f
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 10,
                m_SpecificationIssuer = 10,
                _ThreadIssuer = LcidList.OperativeTrackerCooldown,
                observerIssuer = "Tracker Cooldown",
                _StrategyIssuer = OptionType.NumberCD,
                _DescriptorIssuer = CallbackPredicateWorker.Operative,
                m_RefIssuer = 1,
                systemIssuer = 60,
                _ProccesorIssuer = 1.0f
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.OperativeScannerCharges,
                observerIssuer = "# Max Sensor Charges",
                _StrategyIssuer = OptionType.Number,
                _DescriptorIssuer = CallbackPredicateWorker.Operative,
                m_RefIssuer = 1,
                systemIssuer = 10
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 3,
                m_SpecificationIssuer = 3,
                _ThreadIssuer = LcidList.OperativeScannerRadius,
                observerIssuer = "Sensor Radius",
                _StrategyIssuer = OptionType.Number,
                _DescriptorIssuer = CallbackPredicateWorker.Operative,
                m_RefIssuer = 1,
                systemIssuer = 10
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 20,
                m_SpecificationIssuer = 20,
                _ThreadIssuer = LcidList.OperativeScannerDuration,
                observerIssuer = "Sensor Duration",
                _StrategyIssuer = OptionType.NumberCD,
                _DescriptorIssuer = CallbackPredicateWorker.Operative,
                m_RefIssuer = 5,
                systemIssuer = 60,
                _ProccesorIssuer = 1.0f
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 15,
                m_SpecificationIssuer = 15,
                _ThreadIssuer = LcidList.OperativeScannerCooldown,
                observerIssuer = "Sensor Cooldown",
                _StrategyIssuer = OptionType.NumberCD,
                _DescriptorIssuer = CallbackPredicateWorker.Operative,
                m_RefIssuer = 1,
                systemIssuer = 60,
                _ProccesorIssuer = 1.0f
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 0,
                m_SpecificationIssuer = 0,
                _ThreadIssuer = LcidList.OperativeShowTrackingArrows,
                observerIssuer = "Show Tracking Arrows",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Operative
            },
            new CollectionPredicateQueue
            {
                tokenIssuer = 1,
                m_SpecificationIssuer = 1,
                _ThreadIssuer = LcidList.OperativeTrackDeadBodies,
                observerIssuer = "Track Dead Bodies",
                _StrategyIssuer = OptionType.Toggle,
                _DescriptorIssuer = CallbackPredicateWorker.Operative
            }

        };

    }

    #region Utils

    /// <summary>
    /// Raises _ObjectPredicate to the largest _VisitorIssuer among the tabs, which is 14 with the
    /// current table. It never lowers the value, so calling it again after removing tabs leaves a
    /// stale maximum.
    /// </summary>
    public static void SetMaxHudPage()
    {
        // Assumes m_MapPredicate is non-null. The static constructor ensures this before any
        // member is reached.
        for (var i = 0; i < m_MapPredicate.Length; i++)
        {
            if (m_MapPredicate[i]._VisitorIssuer > _ObjectPredicate)
                _ObjectPredicate = m_MapPredicate[i]._VisitorIssuer;
        }
    }

    /// <summary>
    /// Returns the current byte of the first option whose key matches. A missing key also gives 0,
    /// so "not found" cannot be told apart from a stored 0.
    /// </summary>
    public static byte GetValueFromReference(this LcidList reference)
    {
        // Linear scan over the 95 options on every call.
        for (var i = 0; i < m_MessagePredicate.Length; i++)
        {
            if (m_MessagePredicate[i]._ThreadIssuer == reference)
                return m_MessagePredicate[i].m_SpecificationIssuer;
        }
        // Fallback when no option has this key.
        return 0;
    }

    /// <summary>
    /// True only when the stored value is exactly 1. Any other value, and a missing key, give
    /// false.
    /// </summary>
    public static bool GetBoolFromReference(this LcidList reference)
    {
        for (var i = 0; i < m_MessagePredicate.Length; i++)
        {
            if (m_MessagePredicate[i]._ThreadIssuer == reference)
                return m_MessagePredicate[i].m_SpecificationIssuer == 1;
        }
        // A missing key reads as false, the same as a toggle that is off.
        return false;
    }


    /// <summary>
    /// Returns the option object itself, so changes made through it are seen by the value and bool
    /// lookups. Returns null when the key is absent, so callers must check before use.
    /// </summary>
    public static CollectionPredicateQueue GetCustomGameOption(LcidList reference)
    {
        for (var i = 0; i < m_MessagePredicate.Length; i++)
        {
            if (m_MessagePredicate[i]._ThreadIssuer == reference)
                return m_MessagePredicate[i];
        }
        return null;
    }
    #endregion

    /// <summary>
    /// One menu option: the stored value pair, the key, the label, the kind of control, the owning
    /// tab, and for number kinds a range and a step.
    /// </summary>
    public class CollectionPredicateQueue
    {
        /// <summary>
        /// Set equal to m_SpecificationIssuer in every entry here. The lookups in this class never
        /// read it.
        /// </summary>
        public byte tokenIssuer;
        /// <summary>
        /// The value the lookup methods return.
        /// </summary>
        public byte m_SpecificationIssuer;

        public LcidList _ThreadIssuer;

        /// <summary>
        /// Label text. It may contain [RRGGBBAA] colour tags, as in the Lovers options.
        /// </summary>
        public string observerIssuer;

        public OptionType _StrategyIssuer;

        public CallbackPredicateWorker _DescriptorIssuer;

        /// <summary>
        /// Lower bound for Number and NumberCD kinds. It is 0 when not set.
        /// </summary>
        public float m_RefIssuer;

        /// <summary>
        /// Upper bound for Number and NumberCD kinds. It is 0 when not set.
        /// </summary>
        public float systemIssuer;

        /// <summary>
        /// Step size. Entries that do not set it get 2.5, including whole-number counts such as "#
        /// Max Sheriff Count".
        /// </summary>
        public float _ProccesorIssuer = 2.5f;
    }
    
    /// <summary>
    /// One tab page, with its owning tab, hex and Color tint, page index, three-letter short label,
    /// and optional role descriptor.
    /// </summary>
    public class ListenerIssuer
    {
        public CallbackPredicateWorker m_PrinterIssuer;

        /// <summary>
        /// RRGGBBAA hex form of m_TemplateIssuer.
        /// </summary>
        public string m_TagIssuer;

        public Color m_TemplateIssuer;

        /// <summary>
        /// Page index. It must match the entry's position in m_MapPredicate.
        /// </summary>
        public int _VisitorIssuer;

        public string _FacadeIssuer;

        /// <summary>
        /// Left null for the Settings, Summary, General, Modifiers and Impostor tabs, so any code
        /// that reads it must handle null.
        /// </summary>
        public RoleInfo m_AlgoIssuer;

        /// <summary>
        /// Set true only on the Settings and Summary tabs.
        /// </summary>
        public bool _StateIssuer = false;
        /// <summary>
        /// Set true only on the Modifiers tab.
        /// </summary>
        public bool creatorIssuer = false;
    }

    /// <summary>
    /// One modifier: its name, its enable and chance option keys, and the colour and string taken
    /// from CustomRoles.Modifiers.
    /// </summary>
    public class AnnotationIssuer
    {
        public string policyIssuer;

        public LcidList registryIssuer;

        public LcidList m_StubIssuer;

        public Color roleIssuer;

        public string m_ProxyIssuer;
    }
}
