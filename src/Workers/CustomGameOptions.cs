/*
 * Builds the settings tables once, in the static constructor: 15 menu tabs, one modifier entry and
 * 95 game options, with role colours and role info copied from CustomRoles. Each option is stored
 * under an OptionReference key. Game code reads an option back through the extension methods
 * GetValueFromReference and GetBoolFromReference, or gets the live object with
 * GetCustomGameOption; all three scan Options from the start. Each tab ties an OptionSection to a
 * page number. SetMaxHudPage folds those page numbers into MaxHudPage, which, with HudPage, is
 * shared static state for moving between menu pages. ModifierEntry links a modifier to its toggle
 * and chance options by key rather than by array index, so reordering Options does not break that
 * link.
 */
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
public static class CustomGameOptions
{
    /// <summary>
    /// Current menu page, starting at 0, the Settings tab. Pages in Tabs run 0..14, so a value
    /// outside that range matches no tab. This class never clamps or changes HudPage after its
    /// initializer, so any code that steps it forward or back must keep it within 0..MaxHudPage
    /// itself.
    /// </summary>
    public static int HudPage = 0;

    /// <summary>
    /// Highest page index. It stays at 0 until SetMaxHudPage runs, and with the table as built it
    /// becomes 14 after that call. Code that reads it earlier sees 0, the same value as the first
    /// tab's page. Nothing in this class lowers it again.
    /// </summary>
    public static int MaxHudPage = 0;

    /// <summary>
    /// Tab pages. Each entry's Page equals its array position (0..14), so an index can
    /// address a page directly and SetMaxHudPage ends at 14.
    /// </summary>
    public static OptionTab[] Tabs;

    /// <summary>
    /// Modifier entries. Each one points at its enable toggle and its chance option by OptionReference
    /// key, so both keys must also exist in Options.
    /// </summary>
    public static ModifierEntry[] Modifiers;

    /// <summary>
    /// Every game option. Each key is found with a linear scan, and the first match wins, so a
    /// duplicate Reference would hide the later entry.
    /// </summary>
    public static CustomGameOption[] Options;

    /// <summary>
    /// Runs once, before the first use of any static member of this class, after the field
    /// initializers for HudPage and MaxHudPage. It fills Tabs, then Modifiers, then Options. None
    /// of the three reads another, but every lookup below relies on Options being set, and this
    /// constructor guarantees that. If a CustomRoles lookup here throws, .NET does not rerun a
    /// failed type initializer, so every later use of this class in the same process throws
    /// TypeInitializationException as well.
    /// </summary>
    static CustomGameOptions()
    {
        // The declared size must equal the number of initializers, or the build fails. Adding a
        // tab means raising the 15 and giving the new entry the next Page.
        Tabs = new OptionTab[15]
        {
            new OptionTab
            {
                // HexColor is the same colour as Color, written as RRGGBBAA hex. For
                // example, "FFFFFFFF" is 255/255 = 1 on each channel, and "707070FF" is 112/255 ≈
                // 0.44 for each of R, G and B, with alpha 1. Keep the two fields in step.
                Section = OptionSection.Settings,
                HexColor = "FFFFFFFF",
                Color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f),
                Page = 0,
                IsOverviewTab = true,
                ShortName = "SET"
            },
            new OptionTab
            {
                Section = OptionSection.Summary,
                HexColor = "FFFFFFFF",
                Color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f),
                Page = 1,
                IsOverviewTab = true,
                ShortName = "SUM"
            },
            new OptionTab
            {
                Section = OptionSection.General,
                HexColor = "707070FF",
                Color = new Color(112f / 255f, 112f / 255f, 112f / 255f, 255f / 255f),
                Page = 2,
                ShortName = "GEN"
            },
            new OptionTab
            {
                Section = OptionSection.Modifiers,
                HexColor = "707070FF",
                Color = new Color(112f / 255f, 112f / 255f, 112f / 255f, 255f / 255f),
                Page = 3,
                IsModifierTab = true,
                ShortName = "MOD"
            },
            new OptionTab
            {
                Section = OptionSection.Sheriff,
                HexColor = CustomRoles.Roles[Role.Sheriff].Info.ColorHex,
                Color = CustomRoles.Roles[Role.Sheriff].Info.Color,
                Page = 4,
                ShortName = "SRF",
                RoleInfo = CustomRoles.Roles[Role.Sheriff].Info
            },
            new OptionTab
            {
                Section = OptionSection.Doctor,
                HexColor = CustomRoles.Roles[Role.Doctor].Info.ColorHex,
                Color = CustomRoles.Roles[Role.Doctor].Info.Color,
                Page = 5,
                ShortName = "DOC",
                RoleInfo = CustomRoles.Roles[Role.Doctor].Info
            },
            new OptionTab
            {
                Section = OptionSection.Impostor,
                HexColor = CustomRoles.ImpostorInfo.ColorHex,
                Color = CustomRoles.ImpostorInfo.Color,
                Page = 6,
                ShortName = "IMP"
            },
            new OptionTab
            {
                Section = OptionSection.Jester,
                HexColor = CustomRoles.Roles[Role.Jester].Info.ColorHex,
                Color = CustomRoles.Roles[Role.Jester].Info.Color,
                Page = 7,
                ShortName = "JES",
                RoleInfo = CustomRoles.Roles[Role.Jester].Info
            },
            new OptionTab
            {
                Section = OptionSection.Agent,
                HexColor = CustomRoles.Roles[Role.Agent].Info.ColorHex,
                Color = CustomRoles.Roles[Role.Agent].Info.Color,
                Page = 8,
                ShortName = "AGT",
                RoleInfo = CustomRoles.Roles[Role.Agent].Info
            },
            new OptionTab
            {
                Section = OptionSection.Detective,
                HexColor = CustomRoles.Roles[Role.Detective].Info.ColorHex,
                Color = CustomRoles.Roles[Role.Detective].Info.Color,
                Page = 9,
                ShortName = "DEC",
                RoleInfo = CustomRoles.Roles[Role.Detective].Info
            },
            new OptionTab
            {
                Section = OptionSection.Plumber,
                HexColor = CustomRoles.Roles[Role.Plumber].Info.ColorHex,
                Color = CustomRoles.Roles[Role.Plumber].Info.Color,
                Page = 10,
                ShortName = "PLU",
                RoleInfo = CustomRoles.Roles[Role.Plumber].Info
            },
            new OptionTab
            {
                Section = OptionSection.Arsonist,
                HexColor = CustomRoles.Roles[Role.Arsonist].Info.ColorHex,
                Color = CustomRoles.Roles[Role.Arsonist].Info.Color,
                Page = 11,
                ShortName = "ARS",
                RoleInfo = CustomRoles.Roles[Role.Arsonist].Info
            },
            new OptionTab
            {
                Section = OptionSection.Informant,
                HexColor = CustomRoles.Roles[Role.Informant].Info.ColorHex,
                Color = CustomRoles.Roles[Role.Informant].Info.Color,
                Page = 12,
                ShortName = "INF",
                RoleInfo = CustomRoles.Roles[Role.Informant].Info
            },
            new OptionTab
            {
                Section = OptionSection.Trickster,
                HexColor = CustomRoles.Roles[Role.Trickster].Info.ColorHex,
                Color = CustomRoles.Roles[Role.Trickster].Info.Color,
                Page = 13,
                ShortName = "TKR",
                RoleInfo = CustomRoles.Roles[Role.Trickster].Info
            },
            new OptionTab
            {
                Section = OptionSection.Operative,
                HexColor = CustomRoles.Roles[Role.Operative].Info.ColorHex,
                Color = CustomRoles.Roles[Role.Operative].Info.Color,
                Page = 14,
                ShortName = "OPE",
                RoleInfo = CustomRoles.Roles[Role.Operative].Info
            }
        };

        // The only modifier. EnableReference is the enable toggle key and ChanceReference is the
        // chance key. Both resolve to entries in the Modifiers section below.
        Modifiers = new ModifierEntry[1]
        {
            new ModifierEntry
            {
                // Name is written out here as a literal, while Color and HexColor are read from
                // the Lovers entry of CustomRoles.Modifiers. Renaming the modifier in that table
                // therefore leaves this text unchanged. Neither reference key is checked at this
                // point. A key with no matching option only shows up later, as 0, false or null
                // from the lookup methods.
                Name = "Lovers",
                EnableReference = OptionReference.LoversModifier,
                ChanceReference = OptionReference.LoversModifierChance,
                Color = CustomRoles.Modifiers[ModifierType.Lovers].Color,
                HexColor = CustomRoles.Modifiers[ModifierType.Lovers].ColorHex
            }
        };

        // The declared 95 must equal the number of initializers. Entries are grouped by Section in
        // the same order as the tabs from General onward; Settings and Summary have no entries.
        // Sheriff, Doctor, Agent, Detective, Plumber, Informant, Trickster and Operative each have
        // a Percentage chance and a Number count of 0..10. Jester and Arsonist have a chance and
        // an Enable toggle instead of a count. Position in the array matters only for duplicate
        // keys, because every lookup matches on Reference, not on index.
        Options = new CustomGameOption[95]
        {
            // General Tab
            new CustomGameOption
            {
                // DefaultValue and Value start out equal in every entry. The
                // lookups below read only Value. Toggle entries use 0 or 1, and
                // only exactly 1 reads as true. Percentage entries leave MinValue and
                // MaxValue at 0. Number and NumberCD entries set the range with MinValue
                // (low) and MaxValue (high), and move by Increment, which is 2.5 when
                // not set. For example, Sheriff Kill Cooldown runs 5..120 in 2.5 steps: (120 − 5)
                // / 2.5 = 46 steps, so 47 values. Values are held in a byte, so every stored value
                // must fit in 0..255.
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.CustomRoleOnEject,
                Title = "Custom Role Eject Confirmation",
                OptionType = OptionType.Toggle,
                Section = OptionSection.General
            },
            new CustomGameOption
            {
                DefaultValue = 0,
                Value = 0,
                Reference = OptionReference.SameRolesKnowEachOther,
                Title = "Same Roles Know Each Other",
                OptionType = OptionType.Toggle,
                Section = OptionSection.General
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.CommsSabotageAnonymous,
                Title = "Comms Sabotage Causes Anonymity",
                OptionType = OptionType.Toggle,
                Section = OptionSection.General
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.GhostsUseCrewmateVision,
                Title = "Ghosts Use Crewmate Vision",
                OptionType = OptionType.Toggle,
                Section = OptionSection.General
            },
            new CustomGameOption
            {
                DefaultValue = 0,
                Value = 0,
                Reference = OptionReference.ImpostorsCanKillEachOther,
                Title = "Impostors Can Kill Each Other",
                OptionType = OptionType.Toggle,
                Section = OptionSection.General
            },
            new CustomGameOption
            {
                DefaultValue = 0,
                Value = 0,
                Reference = OptionReference.GameContinuesWithArsonist,
                Title = "Game Continues With Arsonist",
                OptionType = OptionType.Toggle,
                Section = OptionSection.General
            },
            new CustomGameOption
            {
                DefaultValue = 0,
                Value = 0,
                Reference = OptionReference.DisableBodyReporting,
                Title = "Disable Body Reporting",
                OptionType = OptionType.Toggle,
                Section = OptionSection.General
            },
            // Modifiers

            new CustomGameOption
            {
                DefaultValue = 100,
                Value = 100,
                Reference = OptionReference.LoversModifierChance,
                Title = "% [FF5EDCFF]Lovers[FFFFFFFF] Modifier Chance",
                OptionType = OptionType.Percentage,
                Section = OptionSection.Modifiers
            },
            new CustomGameOption
            {
                DefaultValue = 0,
                Value = 0,
                Reference = OptionReference.LoversModifier,
                Title = "Enable [FF5EDCFF]Lovers[FFFFFFFF] Modifier",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Modifiers
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.LoversDieTogether,
                Title = "[FF5EDCFF]Lovers[FFFFFFFF] Die Together",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Modifiers
            },
            // Sheriff
            new CustomGameOption
            {
                DefaultValue = 100,
                Value = 100,
                Reference = OptionReference.SheriffChance,
                Title = "% Sheriff Chance",
                OptionType = OptionType.Percentage,
                Section = OptionSection.Sheriff
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.SheriffCount,
                Title = "# Max Sheriff Count",
                OptionType = OptionType.Number,
                Section = OptionSection.Sheriff,
                MinValue = 0,
                MaxValue = 10
            },
            new CustomGameOption
            {
                DefaultValue = 25,
                Value = 25,
                Reference = OptionReference.SheriffKillCooldown,
                Title = "Sheriff Kill Cooldown",
                OptionType = OptionType.NumberCD,
                Section = OptionSection.Sheriff,
                MinValue = 5,
                MaxValue = 120
            },
            new CustomGameOption
            {
                DefaultValue = 0,
                Value = 0,
                Reference = OptionReference.ShowSheriff,
                Title = "Show Sheriff",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Sheriff
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.SheriffCanKillNonImpostors,
                Title = "Innocent Target Also Dies",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Sheriff
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.CanKillJester,
                Title = "Jester Is Enemy",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Sheriff
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.CanKillArsonist,
                Title = "Arsonist Is Enemy",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Sheriff
            },
            // Doctor
            new CustomGameOption
            {
                DefaultValue = 100,
                Value = 100,
                Reference = OptionReference.DoctorChance,
                Title = "% Doctor Chance",
                OptionType = OptionType.Percentage,
                Section = OptionSection.Doctor
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.DoctorCount,
                Title = "# Max Doctor Count",
                OptionType = OptionType.Number,
                Section = OptionSection.Doctor,
                MinValue = 0,
                MaxValue = 10
            },
            new CustomGameOption
            {
                DefaultValue = 30,
                Value = 30,
                Reference = OptionReference.DoctorReviveCooldown,
                Title = "Doctor Revive Cooldown",
                OptionType = OptionType.NumberCD,
                Section = OptionSection.Doctor,
                MinValue = 5,
                MaxValue = 120
            },
            new CustomGameOption
            {
                DefaultValue = 0,
                Value = 0,
                Reference = OptionReference.DoctorReviveTime,
                Title = "Doctor Revive Time",
                OptionType = OptionType.NumberCD,
                Section = OptionSection.Doctor,
                MinValue = 0,
                MaxValue = 15,
                Increment = 0.5f
            },
            new CustomGameOption
            {
                DefaultValue = 0,
                Value = 0,
                Reference = OptionReference.CooldownOnFailedRevive,
                Title = "Start Cooldown On Failed Revives",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Doctor
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.DoctorDragAndDrop,
                Title = "Doctor Drag And Drop Ability",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Doctor
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.MedbayReviveOnly,
                Title = "Medbay Revive Only",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Doctor
            },
            new CustomGameOption
            {
                DefaultValue = 0,
                Value = 0,
                Reference = OptionReference.LoseRoleOnRevive,
                Title = "Crewmates Lose Role On Revive",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Doctor
            },

            // Impostor
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.DragAndDropAbility,
                Title = "Enable Drag And Drop Ability",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Impostor
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.CanVentWithBody,
                Title = "Can Vent With Body",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Impostor
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.DisguiseAbility,
                Title = "Enable Disguise Ability",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Impostor
            },
            new CustomGameOption
            {
                DefaultValue = 15,
                Value = 15,
                Reference = OptionReference.DisguiseCooldown,
                Title = "Disguise Cooldown",
                OptionType = OptionType.NumberCD,
                Section = OptionSection.Impostor,
                MinValue = 5,
                MaxValue = 120
            },
            new CustomGameOption
            {
                DefaultValue = 10,
                Value = 10,
                Reference = OptionReference.DisguiseDuration,
                Title = "Disguise Duration",
                OptionType = OptionType.NumberCD,
                Section = OptionSection.Impostor,
                MinValue = 5,
                MaxValue = 120
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.DisposeBodyAbility,
                Title = "Enable Dispose Body Ability",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Impostor
            },
            new CustomGameOption
            {
                DefaultValue = 30,
                Value = 30,
                Reference = OptionReference.DisposeBodyCooldown,
                Title = "Dispose Body Cooldown",
                OptionType = OptionType.NumberCD,
                Section = OptionSection.Impostor,
                MinValue = 5,
                MaxValue = 120
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.DecoyAbility,
                Title = "Enable Decoy Ability",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Impostor
            },
            new CustomGameOption
            {
                DefaultValue = 10,
                Value = 10,
                Reference = OptionReference.DecoyCooldown,
                Title = "Decoy Cooldown",
                OptionType = OptionType.NumberCD,
                Section = OptionSection.Impostor,
                MinValue = 1,
                MaxValue = 60,
                Increment = 1
            },
            new CustomGameOption
            {
                DefaultValue = 30,
                Value = 30,
                Reference = OptionReference.DecoyDuration,
                Title = "Decoy Duration",
                OptionType = OptionType.NumberCD,
                Section = OptionSection.Impostor,
                MinValue = 1,
                MaxValue = 60,
                Increment = 1
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.DecoySwapAbility,
                Title = "Enable Decoy Swap Ability",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Impostor
            },
            new CustomGameOption
            {
                DefaultValue = 5,
                Value = 5,
                Reference = OptionReference.DecoySwapCooldown,
                Title = "Decoy Swap Cooldown",
                OptionType = OptionType.NumberCD,
                Section = OptionSection.Impostor,
                MinValue = 1,
                MaxValue = 60,
                Increment = 1
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.ImpostorComms,
                Title = "Enable Impostor Messaging",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Impostor
            },

            // Jester
            new CustomGameOption
            {
                DefaultValue = 100,
                Value = 100,
                Reference = OptionReference.JesterChance,
                Title = "% Jester Chance",
                OptionType = OptionType.Percentage,
                Section = OptionSection.Jester
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.JesterToggle,
                Title = "Enable Jester",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Jester
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.JesterCanFixSabotages,
                Title = "Jester Can Fix Sabotages",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Jester
            },
            new CustomGameOption
            {
                DefaultValue = 0,
                Value = 0,
                Reference = OptionReference.JesterWinsFromSheriffKill,
                Title = "Jester Wins From Sheriff Kill",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Jester
            },
            new CustomGameOption
            {
                DefaultValue = 0,
                Value = 0,
                Reference = OptionReference.JesterBloodyFootprints,
                Title = "Jester Bloody Footprints Ability",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Jester
            },
            new CustomGameOption
            {
                DefaultValue = 0,
                Value = 0,
                Reference = OptionReference.JesterBodyDrag,
                Title = "Jester Body Drag Ability",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Jester
            },
            new CustomGameOption
            {
                DefaultValue = 0,
                Value = 0,
                Reference = OptionReference.JesterCanUseVents,
                Title = "Jester Can Use Vents",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Jester
            },
            // Agent
            new CustomGameOption
            {
                DefaultValue = 100,
                Value = 100,
                Reference = OptionReference.AgentChance,
                Title = "% Agent Chance",
                OptionType = OptionType.Percentage,
                Section = OptionSection.Agent
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.AgentCount,
                Title = "# Max Agent Count",
                OptionType = OptionType.Number,
                Section = OptionSection.Agent,
                MinValue = 0,
                MaxValue = 10
            },
            new CustomGameOption
            {
                DefaultValue = 5,
                Value = 5,
                Reference = OptionReference.AgentTechCooldown,
                Title = "Agent Tech Cooldown",
                OptionType = OptionType.NumberCD,
                Section = OptionSection.Agent,
                MinValue = 1,
                MaxValue = 30,
                Increment = 0.5f
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.AgentAdminMapUseToggle,
                Title = "Can Use Admin Map",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Agent
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.AgentCameraUseToggle,
                Title = "Can Use Cameras",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Agent
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.AgentDoorLogsUseToggle,
                Title = "Can Use Door Logs",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Agent
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.AgentVitalsUseToggle,
                Title = "Can Use Vitals",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Agent
            },
            new CustomGameOption
            {
                DefaultValue = 0,
                Value = 0,
                Reference = OptionReference.AgentShareCooldown,
                Title = "Agent Abilities Share Cooldown",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Agent
            },

            // Detective
            new CustomGameOption
            {
                DefaultValue = 100,
                Value = 100,
                Reference = OptionReference.DetectiveChance,
                Title = "% Detective Chance",
                OptionType = OptionType.Percentage,
                Section = OptionSection.Detective
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.DetectiveCount,
                Title = "# Max Detective Count",
                OptionType = OptionType.Number,
                Section = OptionSection.Detective,
                MinValue = 0,
                MaxValue = 10
            },
            new CustomGameOption
            {
                DefaultValue = 10,
                Value = 10,
                Reference = OptionReference.FootprintDuration,
                Title = "Footprint Duration",
                OptionType = OptionType.NumberCD,
                Section = OptionSection.Detective,
                MinValue = 5,
                MaxValue = 30
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.AnonymousFootprints,
                Title = "Anonymous Footprints",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Detective
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.ExtraInformationOnReport,
                Title = "Extra Information On Report",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Detective
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.KillersLeaveBloodyPrints,
                Title = "Killers Leave Bloody Prints",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Detective
            },
            new CustomGameOption
            {
                DefaultValue = 5,
                Value = 5,
                Reference = OptionReference.BloodyPrintsDuration,
                Title = "Bloody Prints Duration",
                OptionType = OptionType.NumberCD,
                Section = OptionSection.Detective,
                MinValue = 2.5f,
                MaxValue = 30
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.DisguisedFootprints,
                Title = "Disguised Footprints",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Detective
            },

            // Plumber
            new CustomGameOption
            {
                DefaultValue = 100,
                Value = 100,
                Reference = OptionReference.PlumberChance,
                Title = "% Plumber Chance",
                OptionType = OptionType.Percentage,
                Section = OptionSection.Plumber
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.PlumberCount,
                Title = "# Max Plumber Count",
                OptionType = OptionType.Number,
                Section = OptionSection.Plumber,
                MinValue = 0,
                MaxValue = 10
            },

            // Arsonist
            new CustomGameOption
            {
                DefaultValue = 100,
                Value = 100,
                Reference = OptionReference.ArsonistChance,
                Title = "% Arsonist Chance",
                OptionType = OptionType.Percentage,
                Section = OptionSection.Arsonist
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.ArsonistToggle,
                Title = "Enable Arsonist",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Arsonist
            },
            new CustomGameOption
            {
                DefaultValue = 5,
                Value = 5,
                Reference = OptionReference.ArsonistDouseTime,
                Title = "Douse Time",
                OptionType = OptionType.NumberCD,
                Section = OptionSection.Arsonist,
                MinValue = 0,
                MaxValue = 15,
                Increment = 0.5f
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.ArsonistCanFixSabotages,
                Title = "Arsonist Can Fix Sabotages",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Arsonist
            },
            new CustomGameOption
            {
                DefaultValue = 0,
                Value = 0,
                Reference = OptionReference.ArsonistMustRefuel,
                Title = "Arsonist Must Refuel",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Arsonist
            },
            new CustomGameOption
            {
                DefaultValue = 3,
                Value = 3,
                Reference = OptionReference.ArsonistDouseCount,
                Title = "# Douses Stored",
                OptionType = OptionType.Number,
                Section = OptionSection.Arsonist,
                MinValue = 1,
                MaxValue = 9
            },

            // Informant
            new CustomGameOption
            {
                DefaultValue = 100,
                Value = 100,
                Reference = OptionReference.InformantChance,
                Title = "% Informant Chance",
                OptionType = OptionType.Percentage,
                Section = OptionSection.Informant
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.InformantCount,
                Title = "# Max Informant Count",
                OptionType = OptionType.Number,
                Section = OptionSection.Informant,
                MinValue = 0,
                MaxValue = 10
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.ImpostorNotified,
                Title = "Impostors Are Notified",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Informant
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.TasksLeftWhenImpostorsNotified,
                Title = "Tasks Left When Impostors Notified",
                OptionType = OptionType.Number,
                Section = OptionSection.Informant,
                MinValue = 0,
                MaxValue = 10
            },
            new CustomGameOption
            {
                DefaultValue = 0,
                Value = 0,
                Reference = OptionReference.ShowInformantArrows,
                Title = "Show Arrows (Informants And Impostors)",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Informant
            },
            new CustomGameOption
            {
                DefaultValue = 0,
                Value = 0,
                Reference = OptionReference.SeeJesterAfterTasks,
                Title = "See Jester After Tasks",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Informant
            },
            new CustomGameOption
            {
                DefaultValue = 0,
                Value = 0,
                Reference = OptionReference.SeeArsonistAfterTasks,
                Title = "See Arsonist After Tasks",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Informant
            },
            new CustomGameOption
            {
                DefaultValue = 0,
                Value = 0,
                Reference = OptionReference.SeeCrewmatesAfterTasks,
                Title = "See Crewmate Roles After Tasks",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Informant
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.HighlightNamesInMeetings,
                Title = "Highlight Names In Meetings",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Informant
            },

            // Trickster
            new CustomGameOption
            {
                DefaultValue = 100,
                Value = 100,
                Reference = OptionReference.TricksterChance,
                Title = "% Trickster Chance",
                OptionType = OptionType.Percentage,
                Section = OptionSection.Trickster
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.TricksterCount,
                Title = "# Max Trickster Count",
                OptionType = OptionType.Number,
                Section = OptionSection.Trickster,
                MinValue = 0,
                MaxValue = 10
            },
            new CustomGameOption
            {
                DefaultValue = 10,
                Value = 10,
                Reference = OptionReference.TricksterDecoyCooldown,
                Title = "Trickster Decoy Cooldown",
                OptionType = OptionType.NumberCD,
                Section = OptionSection.Trickster,
                MinValue = 1,
                MaxValue = 60,
                Increment = 1
            },
            new CustomGameOption
            {
                DefaultValue = 30,
                Value = 30,
                Reference = OptionReference.TricksterDecoyDuration,
                Title = "Trickster Decoy Duration",
                OptionType = OptionType.NumberCD,
                Section = OptionSection.Trickster,
                MinValue = 1,
                MaxValue = 60,
                Increment = 1
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.TricksterSwapAbility,
                Title = "Enable Trickster Swap Ability",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Trickster
            },
            new CustomGameOption
            {
                DefaultValue = 5,
                Value = 5,
                Reference = OptionReference.TricksterSwapCooldown,
                Title = "Trickster Swap Cooldown",
                OptionType = OptionType.NumberCD,
                Section = OptionSection.Trickster,
                MinValue = 1,
                MaxValue = 60,
                Increment = 1
            },

            // Operative
            new CustomGameOption
            {
                DefaultValue = 100,
                Value = 100,
                Reference = OptionReference.OperativeChance,
                Title = "% Operative Chance",
                OptionType = OptionType.Percentage,
                Section = OptionSection.Operative
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.OperativeCount,
                Title = "# Max Operative Count",
                OptionType = OptionType.Number,
                Section = OptionSection.Operative,
                MinValue = 0,
                MaxValue = 10
            },
            new CustomGameOption
            {
                DefaultValue = 2,
                Value = 2,
                Reference = OptionReference.OperativeTrackerCharges,
                Title = "# Max Tracker Storage",
                OptionType = OptionType.Number,
                Section = OptionSection.Operative,
                MinValue = 0,
                MaxValue = 5
            },
            new CustomGameOption
            {
                DefaultValue = 15,
                Value = 15,
                Reference = OptionReference.OperativeTrackerDuration,
                Title = "Tracker Duration",
                OptionType = OptionType.NumberCD,
                Section = OptionSection.Operative,
                MinValue = 5,
                MaxValue = 60,
                Increment = 1.0f
            },
            new CustomGameOption
            {
                DefaultValue = 10,
                Value = 10,
                Reference = OptionReference.OperativeTrackerCooldown,
                Title = "Tracker Cooldown",
                OptionType = OptionType.NumberCD,
                Section = OptionSection.Operative,
                MinValue = 1,
                MaxValue = 60,
                Increment = 1.0f
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.OperativeScannerCharges,
                Title = "# Max Sensor Charges",
                OptionType = OptionType.Number,
                Section = OptionSection.Operative,
                MinValue = 1,
                MaxValue = 10
            },
            new CustomGameOption
            {
                DefaultValue = 3,
                Value = 3,
                Reference = OptionReference.OperativeScannerRadius,
                Title = "Sensor Radius",
                OptionType = OptionType.Number,
                Section = OptionSection.Operative,
                MinValue = 1,
                MaxValue = 10
            },
            new CustomGameOption
            {
                DefaultValue = 20,
                Value = 20,
                Reference = OptionReference.OperativeScannerDuration,
                Title = "Sensor Duration",
                OptionType = OptionType.NumberCD,
                Section = OptionSection.Operative,
                MinValue = 5,
                MaxValue = 60,
                Increment = 1.0f
            },
            new CustomGameOption
            {
                DefaultValue = 15,
                Value = 15,
                Reference = OptionReference.OperativeScannerCooldown,
                Title = "Sensor Cooldown",
                OptionType = OptionType.NumberCD,
                Section = OptionSection.Operative,
                MinValue = 1,
                MaxValue = 60,
                Increment = 1.0f
            },
            new CustomGameOption
            {
                DefaultValue = 0,
                Value = 0,
                Reference = OptionReference.OperativeShowTrackingArrows,
                Title = "Show Tracking Arrows",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Operative
            },
            new CustomGameOption
            {
                DefaultValue = 1,
                Value = 1,
                Reference = OptionReference.OperativeTrackDeadBodies,
                Title = "Track Dead Bodies",
                OptionType = OptionType.Toggle,
                Section = OptionSection.Operative
            }

        };

    }

    #region Utils

    /// <summary>
    /// Raises MaxHudPage to the largest Page among the tabs, which is 14 with the
    /// current table. It never lowers the value, so calling it again after removing tabs leaves a
    /// stale maximum.
    /// </summary>
    public static void SetMaxHudPage()
    {
        // Assumes Tabs is non-null. The static constructor ensures this before any
        // member is reached.
        for (var i = 0; i < Tabs.Length; i++)
        {
            // The comparison is against the running MaxHudPage, not a local starting at 0, which
            // is why the method can only raise the value. Strict greater-than makes ties leave the
            // value alone. Trace with the current table starting from 0: page 0 is skipped because
            // 0 > 0 is false, then pages 1 to 14 each raise it by one, so it ends at 14. An empty
            // Tabs array leaves MaxHudPage unchanged.
            if (Tabs[i].Page > MaxHudPage)
                MaxHudPage = Tabs[i].Page;
        }
    }

    /// <summary>
    /// Extension on OptionReference, so callers write, for example,
    /// OptionReference.SheriffCount.GetValueFromReference() and get the raw byte, 1 with the
    /// defaults. It returns the stored Value and never DefaultValue, so a change made through
    /// GetCustomGameOption is seen here at once. A key with no entry returns 0, the same as a
    /// stored 0, so a missing entry cannot be told apart from a zero setting.
    /// </summary>
    public static byte GetValueFromReference(this OptionReference reference)
    {
        // Linear scan over the 95 entries with no cache or dictionary. OperativeTrackDeadBodies,
        // the last entry, costs 95 comparisons, and CustomRoleOnEject, the first, costs one.
        // Lookups made every frame pay this cost each time.
        for (var i = 0; i < Options.Length; i++)
        {
            // The byte comes back unscaled. Sheriff Kill Cooldown's default comes back as 25 and a
            // chance as 100. MinValue, MaxValue and Increment are not applied here, so callers
            // that need seconds or a fraction do the conversion themselves.
            if (Options[i].Reference == reference)
                return Options[i].Value;
        }
        // Fallback for a key with no entry in Options. It throws nothing and logs nothing.
        return 0;
    }

    /// <summary>
    /// Reads any option as a bool by finding its entry and comparing Value with 1. For the
    /// defaults, CustomRoleOnEject (1) gives true and DisableBodyReporting (0) gives false.
    /// OptionType is not checked, so it can be called on non-toggle entries too: SheriffCount at 1
    /// gives true, and SheriffChance at 100 gives false.
    /// </summary>
    public static bool GetBoolFromReference(this OptionReference reference)
    {
        // Same scan and same first-match rule as GetValueFromReference, written out again instead
        // of calling that method. If matching is ever changed in one, the other has to change with
        // it, or the two can disagree on the same key.
        for (var i = 0; i < Options.Length; i++)
        {
            if (Options[i].Reference == reference)
                return Options[i].Value == 1;
        }
        // A missing key reads as false, the same result as a toggle stored as 0, so an unknown
        // toggle behaves as if it were switched off.
        return false;
    }


    /// <summary>
    /// Unlike the two lookups above, this is not an extension method, so it is called as
    /// CustomGameOptions.GetCustomGameOption(key). It returns the entry object itself. Because
    /// CustomGameOption is a class, setting Value on the result changes what both value lookups
    /// return afterwards, for every caller. This is the only way this file offers to change a
    /// setting.
    /// </summary>
    public static CustomGameOption GetCustomGameOption(OptionReference reference)
    {
        for (var i = 0; i < Options.Length; i++)
        {
            // Returns the first entry with a matching key. Any later entry with the same key can
            // never be reached or edited through this method.
            if (Options[i].Reference == reference)
                return Options[i];
        }
        // Returns null rather than throwing for a missing key. Using the result's fields without a
        // null check then throws NullReferenceException at the caller.
        return null;
    }
    #endregion

    /// <summary>
    /// One setting as a mutable record: the key it is found by, its display text and kind, the
    /// section that places it on a tab, and the range and step for numeric kinds. All fields are
    /// public and writable. The entries built by the static constructor are the ones every lookup
    /// reads, so a change to any field is shared by all readers.
    /// </summary>
    public class CustomGameOption
    {
        /// <summary>
        /// Set equal to Value in every entry here. The lookups in this class never
        /// read it.
        /// </summary>
        public byte DefaultValue;
        /// <summary>
        /// The current setting, and the only field the lookups return or compare. Being a byte it
        /// holds whole numbers only, so a value that has a fractional part, such as one reached
        /// with a 0.5 or 2.5 step, has to be rounded or scaled before it is stored.
        /// </summary>
        public byte Value;

        /// <summary>
        /// The key that all three lookups match on with ==. A key that no caller passes is never
        /// read, and a key a caller passes with no entry gives 0, false or null.
        /// </summary>
        public OptionReference Reference;

        /// <summary>
        /// Display text. Chance titles start with "% " and many Number titles with "# ". Some
        /// titles carry bracketed RRGGBBAA codes, as in the Lovers entries, so code that shows or
        /// compares titles sees those codes as part of the text.
        /// </summary>
        public string Title;

        /// <summary>
        /// How the option is meant to be edited and shown: this table uses Toggle, Percentage,
        /// Number and NumberCD. The lookups ignore it and return the same byte whatever the kind.
        /// </summary>
        public OptionType OptionType;

        /// <summary>
        /// Places the option on the tab with the same Section. Every Section used in Options, from
        /// General to Operative, is also the Section of exactly one tab.
        /// </summary>
        public OptionSection Section;

        /// <summary>
        /// Lower bound for Number and NumberCD entries, as a float. Toggle and Percentage entries
        /// leave it at 0. For example, Bloody Prints Duration starts at 2.5 and Decoy Cooldown at
        /// 1.
        /// </summary>
        public float MinValue;

        /// <summary>
        /// Upper bound for Number and NumberCD entries. The largest here is 120, for several
        /// cooldowns and durations, and the smallest is 5 for Max Tracker Storage. Toggle and
        /// Percentage entries leave it at 0.
        /// </summary>
        public float MaxValue;

        /// <summary>
        /// The field initializer runs before the object initializer's assignments, so entries that
        /// set Increment replace this value and the rest keep it. For example, Doctor Revive
        /// Cooldown (5..120) sets nothing and so steps 2.5, while Decoy Cooldown steps 1 and Doctor
        /// Revive Time steps 0.5. Toggle and Percentage entries also keep 2.5, whether or not
        /// anything reads it for them.
        /// </summary>
        public float Increment = 2.5f;
    }
    
    /// <summary>
    /// One page of the settings menu: the section it shows, its colours and three-letter label, its
    /// page index, its role info where it has one, and flags that mark the two overview pages and
    /// the modifier page.
    /// </summary>
    public class OptionTab
    {
        /// <summary>
        /// The section this tab shows. Each of the 15 tabs uses a different section, so the section
        /// alone also identifies the tab.
        /// </summary>
        public OptionSection Section;

        /// <summary>
        /// RRGGBBAA hex form of Color.
        /// </summary>
        public string HexColor;

        /// <summary>
        /// Unity colour with channels from 0 to 1. On role tabs, Color and HexColor both come from
        /// the same source: the role's info, or CustomRoles.ImpostorInfo for the Impostor tab. On
        /// the four fixed tabs both are written out in the constructor.
        /// </summary>
        public Color Color;

        /// <summary>
        /// Page index. It must match the entry's position in Tabs.
        /// </summary>
        public int Page;

        /// <summary>
        /// Three-letter label, different on every tab in the current table, e.g. "SRF" for Sheriff
        /// and "DEC" for Detective.
        /// </summary>
        public string ShortName;

        /// <summary>
        /// Set on the ten role tabs from Sheriff to Operative, except Impostor. It stays null on
        /// Settings, Summary, General, Modifiers and Impostor. The Impostor tab takes its colours
        /// from CustomRoles.ImpostorInfo but leaves this field unset, so code reading it must allow
        /// null.
        /// </summary>
        public RoleInfo RoleInfo;

        /// <summary>
        /// True only on pages 0 and 1, Settings and Summary. Every other tab leaves it at false.
        /// </summary>
        public bool IsOverviewTab = false;
        /// <summary>
        /// True only on page 3, the tab whose Section is Modifiers. Every other tab leaves it at
        /// false.
        /// </summary>
        public bool IsModifierTab = false;
    }

    /// <summary>
    /// One modifier: its name, its enable and chance option keys, and the colour and string taken
    /// from CustomRoles.Modifiers.
    /// </summary>
    public class ModifierEntry
    {
        /// <summary>
        /// Display name. The single entry uses "Lovers".
        /// </summary>
        public string Name;

        /// <summary>
        /// Key of the Toggle option that switches the modifier on; it is read with
        /// GetBoolFromReference. For example, LoversModifier is stored as 0 by default, so it reads
        /// false until a caller sets its Value to 1.
        /// </summary>
        public OptionReference EnableReference;

        /// <summary>
        /// Key of the Percentage option holding the modifier's chance. GetValueFromReference on
        /// LoversModifierChance returns 100 with the defaults, which is the same as the role chance
        /// defaults.
        /// </summary>
        public OptionReference ChanceReference;

        /// <summary>
        /// Copied from CustomRoles.Modifiers when the constructor runs. UnityEngine.Color is a
        /// struct, so a later change to the colour in that table does not show up here.
        /// </summary>
        public Color Color;

        /// <summary>
        /// RRGGBBAA string taken from the same modifier entry as Color, and copied at the same
        /// moment.
        /// </summary>
        public string HexColor;
    }
}
