/*
 * Keeps one version string per player id in a static dictionary and reports whether any registered
 * player's version differs from a single fixed expected string. AddPlayer registers an id with an
 * empty placeholder, SetVersion fills it in (adding the id if needed), RemovePlayer drops it, and
 * CheckForVersionMismatch scans all entries. The same file also declares the OptionReference enum
 * of numeric option ids in the Common namespace.
 */
using System.Collections.Generic;
using System.Linq;

namespace TownOfImpostors.Workers {
    public static class VersionMismatchChecker {
        /// <summary>
        /// An empty string marks a player registered by AddPlayer whose version has not yet been
        /// set.
        /// </summary>
        public static Dictionary<byte, string> PlayerVersions = new Dictionary<byte, string>();

        /// <summary>
        /// A repeated id only logs an error and keeps the stored version.
        /// </summary>
        public static void AddPlayer(byte playerId) {
            if (PlayerVersions.ContainsKey(playerId)) {
                PluginLog.Log.LogError($"VersionMismatchChecker: ID {playerId} has already been added.");
            } else {
                PlayerVersions.Add(playerId, "");
            }
        }

        /// <summary>
        /// Removing an unknown id does nothing.
        /// </summary>
        public static void RemovePlayer(byte playerId) {
            if (PlayerVersions.ContainsKey(playerId)) {
                PlayerVersions.Remove(playerId);
            }
        }

        /// <summary>
        /// An unknown id is logged as a warning and then added with the given version, so calling
        /// AddPlayer first is not required.
        /// </summary>
        public static void SetVersion(byte playerId, string version) {
            if (PlayerVersions.ContainsKey(playerId)) {
                PlayerVersions[playerId] = version;
            } else {
                PluginLog.Log.LogWarning($"VersionMismatchChecker: ID {playerId} does not exist. Adding Player.");
                PlayerVersions.Add(playerId, version);
            }
        }

        public static bool ExistsInDictionary(byte playerId) {
            return PlayerVersions.ContainsKey(playerId);
        }

        /// <summary>
        /// Returns true at the first stored version that differs from the expected string, so a
        /// player still holding the empty placeholder counts as a mismatch. Keys are copied to a
        /// list before the loop, and an empty dictionary returns false.
        /// </summary>
        public static bool CheckForVersionMismatch() {
            List<byte> playerIds = PlayerVersions.Keys.ToList();
            for (int i = 0; i < playerIds.Count; i++) {
                if (PlayerVersions.TryGetValue(playerIds[i], out string version)) {
                    if (version != "1.8.1") {
                        return true;
                    }
                } else return true;
            }
            return false;
        }
    }
}

namespace TownOfImpostors.Common {
    /// <summary>
    /// Numeric option ids grouped under explicit starting values; each unnumbered member takes the
    /// previous value plus one, e.g. SheriffKillCooldown is 5002 and LoversModifier is 5226.
    /// </summary>
    public enum OptionReference {
        // Basic Settings
        ZeroCooldown = 5000,
        /// <summary>
        /// Declaration order is not numeric order: this run continues from 5200 while ZeroCooldown
        /// above is 5000 and SheriffCount below is 5001.
        /// </summary>
        CustomRoleOnEject = 5200,
        SameRolesKnowEachOther = 5201,
        CommsSabotageAnonymous = 5202,
        GhostsUseCrewmateVision = 5203,
        ImpostorsCanKillEachOther = 5204,
        GameContinuesWithArsonist = 5205,
        DisableBodyReporting = 5206,
        LoversModifierChance = 5225,
        LoversModifier,
        LoversDieTogether,

        // Crewmate Settings
        SheriffCount = 5001,
        SheriffKillCooldown,
        ShowSheriff,
        SheriffCanKillNonImpostors,
        CanKillJester,
        CanKillArsonist,
        SheriffChance,
        DoctorCount = 5050,
        DoctorReviveCooldown,
        DoctorDragAndDrop,
        MedbayReviveOnly,
        DoctorChance,
        LoseRoleOnRevive,
        DoctorReviveTime,
        CooldownOnFailedRevive,

        // Impostor Settings
        DisguiseAbility = 5100,
        DisguiseCooldown,
        DisguiseDuration,
        DisposeBodyAbility,
        DisposeBodyCooldown,
        DragAndDropAbility,
        ImpostorComms,
        CanVentWithBody,
        DecoyAbility,
        DecoyCooldown,
        DecoyDuration,
        DecoySwapAbility,
        DecoySwapCooldown,

        // Neutral Settings
        JesterToggle = 5150,
        JesterCanFixSabotages,
        JesterChance,
        JesterWinsFromSheriffKill,
        JesterBloodyFootprints,
        JesterBodyDrag,
        JesterCanUseVents,

        // Crewmate Roles
        AgentCount = 5250,
        AgentTechCooldown,
        AgentAdminMapUseToggle,
        AgentCameraUseToggle,
        AgentDoorLogsUseToggle,
        AgentVitalsUseToggle,
        AgentChance,
        AgentShareCooldown,
        DetectiveCount = 5300,
        FootprintDuration,
        AnonymousFootprints,
        ExtraInformationOnReport,
        DetectiveChance,
        KillersLeaveBloodyPrints,
        BloodyPrintsDuration,
        DisguisedFootprints,
        PlumberCount = 5350,
        PlumberChance,

        // Neutral Roles
        ArsonistToggle = 5400,
        ArsonistDouseTime,
        ArsonistCanFixSabotages,
        ArsonistChance,
        ArsonistMustRefuel,
        ArsonistDouseCount,

        // Impostor Roles
        InformantCount = 5450,
        ImpostorNotified,
        TasksLeftWhenImpostorsNotified,
        ShowInformantArrows,
        SeeCrewmatesAfterTasks,
        SeeJesterAfterTasks,
        SeeArsonistAfterTasks,
        HighlightNamesInMeetings,
        InformantChance,
        /// <summary>
        /// Here the chance member comes first, so TricksterChance is 5500 and TricksterCount is
        /// 5501, the reverse of the count-first groups above.
        /// </summary>
        TricksterChance = 5500,
        TricksterCount,
        TricksterDecoyCooldown,
        TricksterDecoyDuration,
        TricksterSwapAbility,
        TricksterSwapCooldown,
        OperativeChance = 5550,
        OperativeCount,
        OperativeTrackerCharges,
        OperativeTrackerCooldown,
        OperativeTrackerDuration,
        OperativeScannerCharges,
        OperativeScannerRadius,
        OperativeScannerCooldown,
        OperativeScannerDuration,
        OperativeShowTrackingArrows,
        OperativeTrackDeadBodies,
        /// <summary>
        /// The numbered blocks end at 5560 with OperativeTrackDeadBodies, so no earlier member
        /// reaches this value.
        /// </summary>
        CUSTOM = 6000
    }
}
