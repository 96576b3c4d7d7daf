/*
 * Holds the custom roles and the Lovers modifier, each keyed by an enum, with the players who hold
 * each one kept as a list of player ids on its entry. The lookup helpers scan or index those
 * lists. SetSpecialCustomRoles first clears the lists, then refills them from rolled option
 * values, caches the Jester and Arsonist players and finally broadcasts the result.
 * LoadCustomRoles and LoadModifiers must run before any helper, because the helpers index the
 * dictionaries directly and a missing key throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TownOfImpostors.Common;
using TownOfImpostors.Queues;
using TownOfImpostors.Workers;
using TownOfImpostors.Wrappers;
using UnityEngine;
using static TownOfImpostors.Composer.CustomRoles;

namespace TownOfImpostors.Composer
{
    public static class CustomRoles
    {
        /// <summary>
        /// Filled only by LoadCustomRoles, whose Add calls throw on a second run because the keys
        /// already exist. Every Is helper indexes this directly, so calling one before loading
        /// throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<Role, RoleEntry> Roles = new();
        /// <summary>
        /// Filled by LoadModifiers with the Lovers entry only. IsLover, LoversExist and AddLover
        /// index it directly and need that entry.
        /// </summary>
        public static Dictionary<ModifierType, ModifierInfo> Modifiers = new();

        /// <summary>
        /// The plain crew and impostor entries are not in Roles. They are never counted,
        /// rolled or assigned, and hold what is shown for players with no custom role.
        /// </summary>
        public static RoleInfo CrewmateInfo = new()
        {
            Id = 0,
            Name = "Crewmate",
            Color = new UnityEngine.Color(1f, 1f, 1f, 1f),
            ColorHex = "FFFFFFFF",
            Description = $"Complete all your tasks",
            IsCrewmate = true,
            ExileText = $" was a Crewmate.",
        };
        /// <summary>
        /// Ids 0 and 1 belong to these two entries. The custom roles continue from 2 to 11.
        /// </summary>
        public static RoleInfo ImpostorInfo = new()
        {
            Id = 1,
            Name = "Impostor",
            Color = new UnityEngine.Color(1f, 0f, 0f, 1f),
            ColorHex = "FF0000FF",
            Description = $"Kill all the crewmates",
            IsCrewmate = false,
            ExileText = $" was an Impostor.",
        };
        /// <summary>
        /// Display data of one role. ColorHex is the Color written as RGBA hex, as FFFFFFFF is for
        /// the white (1, 1, 1, 1) crewmate. The text fields embed such codes in square brackets and
        /// switch back to FFFFFFFF at the end.
        /// </summary>
        public class RoleInfo
        {
            public int Id;
            public string Name;
            public UnityEngine.Color Color;
            public string ColorHex;
            public string Description;
            public bool IsCrewmate;
            public string ExileText;
            /// <summary>
            /// TaskText is not set on CrewmateInfo or ImpostorInfo, so it stays null for them.
            /// </summary>
            public string TaskText;
        }
        /// <summary>
        /// Pairs a role's display data with the players who hold it this round.
        /// SetSpecialCustomRoles reads CountOption as the number of rolls and ChanceOption as the
        /// percentage that each roll must meet.
        /// </summary>
        public class RoleEntry
        {
            public RoleInfo Info;
            /// <summary>
            /// ClearAllRoles empties this list and the assignment step fills it, so it holds the
            /// current round's holders only.
            /// </summary>
            public List<byte> PlayerIds;
            public OptionReference CountOption;
            public OptionReference ChanceOption;
        }
        /// <summary>
        /// A modifier is kept apart from the role entries. A player can hold one alongside a role,
        /// and HasNoSpecialRole never looks at modifiers.
        /// </summary>
        public class ModifierInfo
        {
            public int Id;
            public string Name;
            public UnityEngine.Color Color;
            public string ColorHex;
            public List<byte> PlayerIds;
        }
        /// <summary>
        /// Adds the ten role entries in a fixed order. Each PlayerIds list is created here once and
        /// only cleared afterwards, so code that holds a list keeps seeing the current round's
        /// holders.
        /// </summary>
        public static void LoadCustomRoles()
        {
            // The Description reads ImpostorInfo.ColorHex, which the static initializers have set
            // before this method can run.
            Roles.Add(Role.Sheriff, new RoleEntry()
            {
                Info = new RoleInfo()
                {
                    Id = 2,
                    Name = "Sheriff",
                    Color = new UnityEngine.Color(1f, 0.63f, 0f, 1f),
                    ColorHex = "FFA100FF",
                    Description = $"Find and shoot the [{ImpostorInfo.ColorHex}]Impostor",
                    IsCrewmate = true,
                    ExileText = $" was a [FFA100FF]Sheriff[FFFFFFFF].",
                    TaskText = $"[FFA100FF]You are a Sheriff \nFind and shoot the Impostor[FFFFFFFF]",
                },
                PlayerIds = new List<byte>(),
                CountOption = OptionReference.SheriffCount,
                ChanceOption = OptionReference.SheriffChance,
            });

            Roles.Add(Role.Doctor, new RoleEntry()
            {
                Info = new RoleInfo()
                {
                    Id = 3,
                    Name = "Doctor",
                    Color = new UnityEngine.Color(0.12941177f, 0.25882354f, 1f, 1f),
                    ColorHex = "2142FFFF",
                    Description = $"You can revive the [FF0000FF]Dead",
                    IsCrewmate = true,
                    ExileText = $" was a [2142FFFF]Doctor[FFFFFFFF].",
                    TaskText = $"[2142FFFF]You are a Doctor \nYou can revive dead bodies[FFFFFFFF]",
                },
                PlayerIds = new List<byte>(),
                CountOption = OptionReference.DoctorCount,
                ChanceOption = OptionReference.DoctorChance,
            });

            // The Jester and the Arsonist take a toggle option as CountOption, so the toggle's
            // numeric value decides how many times the role is rolled. Both are marked as not
            // crewmates.
            Roles.Add(Role.Jester, new RoleEntry()
            {
                Info = new RoleInfo()
                {
                    Id = 4,
                    Name = "Jester",
                    Color = new UnityEngine.Color(0.8901961f, 0.21176471f, 0.7647059f, 1f),
                    ColorHex = "E336C3FF",
                    Description = $"Get yourself ejected to win",
                    IsCrewmate = false,
                    ExileText = $" was a [E336C3FF]Jester[FFFFFFFF].",
                    TaskText = $"[E336C3FF]You are a Jester \nGet yourself ejected to win[FFFFFFFF]",
                },
                PlayerIds = new List<byte>(),
                CountOption = OptionReference.JesterToggle,
                ChanceOption = OptionReference.JesterChance,
            });

            Roles.Add(Role.Agent, new RoleEntry()
            {
                Info = new RoleInfo()
                {
                    Id = 5,
                    Name = "Agent",
                    Color = new UnityEngine.Color(0.38f, 0.69f, 1f, 1f),
                    ColorHex = "63B1FFFF",
                    Description = $"Access map intel anywhere",
                    IsCrewmate = true,
                    ExileText = $" was an [63B1FFFF]Agent[FFFFFFFF].",
                    TaskText = $"[63B1FFFF]You are an Agent \nAccess Map Intel from anywhere[FFFFFFFF]",
                },
                PlayerIds = new List<byte>(),
                CountOption = OptionReference.AgentCount,
                ChanceOption = OptionReference.AgentChance,
            });

            Roles.Add(Role.Detective, new RoleEntry()
            {
                Info = new RoleInfo()
                {
                    Id = 6,
                    Name = "Detective",
                    Color = new UnityEngine.Color(0.7019608f, 0.29411766f, 0.13333334f, 1f),
                    ColorHex = "B34B22FF",
                    Description = $"You can see footprints",
                    IsCrewmate = true,
                    ExileText = $" was a [B34B22FF]Detective[FFFFFFFF].",
                    TaskText = $"[B34B22FF]You are a Detective \nInvestigate footsteps \nReport bodies for more information[FFFFFFFF]",
                },
                PlayerIds = new List<byte>(),
                CountOption = OptionReference.DetectiveCount,
                ChanceOption = OptionReference.DetectiveChance,
            });

            Roles.Add(Role.Plumber, new RoleEntry()
            {
                Info = new RoleInfo()
                {
                    Id = 7,
                    Name = "Plumber",
                    Color = new UnityEngine.Color(0.85f, 0.98f, 0.03f, 1f),
                    ColorHex = "DBFC03FF",
                    Description = $"You can use vents",
                    IsCrewmate = true,
                    ExileText = $" was a [DBFC03FF]Plumber[FFFFFFFF].",
                    TaskText = $"[DBFC03FF]You are a Plumber \nYou can use vents to travel around[FFFFFFFF]",
                },
                PlayerIds = new List<byte>(),
                CountOption = OptionReference.PlumberCount,
                ChanceOption = OptionReference.PlumberChance,
            });

            Roles.Add(Role.Arsonist, new RoleEntry()
            {
                Info = new RoleInfo()
                {
                    Id = 8,
                    Name = "Arsonist",
                    Color = new UnityEngine.Color(0.9490196f, 0.31764707f, 0.14117648f, 1f),
                    ColorHex = "F25124FF",
                    Description = $"Douse everyone then ignite to win",
                    IsCrewmate = false,
                    ExileText = $" was an [F25124FF]Arsonist[FFFFFFFF].",
                    TaskText = $"[F25124FF]You are an Arsonist \nDouse everyone \nThen ignite them all to win[FFFFFFFF]",
                },
                PlayerIds = new List<byte>(),
                CountOption = OptionReference.ArsonistToggle,
                ChanceOption = OptionReference.ArsonistChance,
            });

            Roles.Add(Role.Informant, new RoleEntry()
            {
                Info = new RoleInfo()
                {
                    Id = 9,
                    Name = "Informant",
                    Color = new UnityEngine.Color(0.023529412f, 0.54901963f, 0.14509805f, 1f),
                    ColorHex = "068C25FF",
                    Description = $"Finish ALL tasks to see [FF0000FF]Impostors",
                    IsCrewmate = true,
                    ExileText = $" was an [068C25FF]Informant[FFFFFFFF].",
                    TaskText = $"[068C25FF]You are an Informant \nFinish all your tasks \nThen see the Impostors[FFFFFFFF]",
                },
                PlayerIds = new List<byte>(),
                CountOption = OptionReference.InformantCount,
                ChanceOption = OptionReference.InformantChance,
            });

            Roles.Add(Role.Trickster, new RoleEntry()
            {
                Info = new RoleInfo()
                {
                    Id = 10,
                    Name = "Trickster",
                    Color = new UnityEngine.Color(0.6901961f, 0.6901961f, 0.6901961f, 1f),
                    ColorHex = "B0B0B0FF",
                    Description = $"Create Decoys to trick the [FF0000FF]Impostors",
                    IsCrewmate = true,
                    ExileText = $" was a [B0B0B0FF]Trickster[FFFFFFFF].",
                    TaskText = $"[B0B0B0FF]You are a Trickster \nCreate Decoys \nTrick the Impostors[FFFFFFFF]",
                },
                PlayerIds = new List<byte>(),
                CountOption = OptionReference.TricksterCount,
                ChanceOption = OptionReference.TricksterChance,
            });

            Roles.Add(Role.Operative, new RoleEntry()
            {
                Info = new RoleInfo()
                {
                    Id = 11,
                    Name = "Operative",
                    Color = new UnityEngine.Color(0.13333334f, 0.45882353f, 0.54509807f, 1f),
                    ColorHex = "22758BFF",
                    Description = $"Place down gadgets to track others",
                    IsCrewmate = true,
                    ExileText = $" was an [22758BFF]Operative[FFFFFFFF].",
                    TaskText = $"[22758BFF]You are an Operative \nPlace down Gadgets \nTrack other Players[FFFFFFFF]",
                },
                PlayerIds = new List<byte>(),
                CountOption = OptionReference.OperativeCount,
                ChanceOption = OptionReference.OperativeChance,
            });
        }
        /// <summary>
        /// Only Lovers is added, and a second call throws on the duplicate key.
        /// </summary>
        public static void LoadModifiers()
        {
            Modifiers.Add(ModifierType.Lovers, new ModifierInfo()
            {
                Id = 0,
                Name = "Lovers",
                Color = new UnityEngine.Color(1f, 0.36862746f, 0.8627451f, 1f),
                ColorHex = "FF5EDCFF",
                PlayerIds = new List<byte>(),
            });
        }

        /// <summary>
        /// The lists are cleared in place rather than replaced, so the dictionary entries and their
        /// entry objects remain the same instances.
        /// </summary>
        public static void ClearAllRoles()
        {
            // The keys are copied before the loop. They come from the same dictionary, so every
            // TryGetValue finds its entry.
            var roleKeys = Roles.Keys.ToList();
            for (int i = 0; i < roleKeys.Count; i++)
            {
                RoleEntry entry = null;
                if (Roles.TryGetValue(roleKeys[i], out entry))
                {
                    entry.PlayerIds.Clear();
                }
            }

            var modifierKeys = Modifiers.Keys.ToList();
            for (int i = 0; i < modifierKeys.Count; i++)
            {
                ModifierInfo modifier = null;
                if (Modifiers.TryGetValue(modifierKeys[i], out modifier))
                {
                    modifier.PlayerIds.Clear();
                }
            }
        }

        /// <summary>
        /// Scans every role list and returns false at the first one that holds playerId. The Lovers
        /// list is not checked, so a lover with no role still counts as having none. With nothing
        /// assigned the result is true.
        /// </summary>
        public static bool HasNoSpecialRole(this byte playerId)
        {
            var roleKeys = Roles.Keys.ToList();
            for (int i = 0; i < roleKeys.Count; i++)
            {
                RoleEntry entry = null;
                if (Roles.TryGetValue(roleKeys[i], out entry))
                {
                    if (entry.PlayerIds.Contains(playerId))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the first role, in dictionary order, whose list holds the id. With no custom
        /// role it falls back on the game's impostor flag: a found non-impostor gives Crewmate,
        /// while an impostor, or an id that resolves to no player, gives Impostor.
        /// </summary>
        public static Role GetRole(this byte playerId)
        {
            var player = playerId.GetPlayerById();
            var roleKeys = Roles.Keys.ToList();
            for (int i = 0; i < roleKeys.Count; i++)
            {
                RoleEntry entry = null;
                if (Roles.TryGetValue(roleKeys[i], out entry))
                {
                    if (entry.PlayerIds.Contains(playerId))
                    {
                        return roleKeys[i];
                    }
                }
            }

            return player != null && !player.IsImpostor() ? Role.Crewmate : Role.Impostor;
        }
        /// <summary>
        /// Each of these checks one list by direct indexing, so LoadCustomRoles must have run
        /// first. A player absent from every list makes all of them return false.
        /// </summary>
        public static bool IsAgent(this byte playerId)
        {
            return Roles[Role.Agent].PlayerIds.Contains(playerId);
        }
        public static bool IsSheriff(this byte playerId)
        {
            return Roles[Role.Sheriff].PlayerIds.Contains(playerId);
        }
        public static bool IsDoctor(this byte playerId)
        {
            return Roles[Role.Doctor].PlayerIds.Contains(playerId);
        }
        public static bool IsJester(this byte playerId)
        {
            return Roles[Role.Jester].PlayerIds.Contains(playerId);
        }
        public static bool IsDetective(this byte playerId)
        {
            return Roles[Role.Detective].PlayerIds.Contains(playerId);
        }
        public static bool IsPlumber(this byte playerId)
        {
            return Roles[Role.Plumber].PlayerIds.Contains(playerId);
        }
        public static bool IsArsonist(this byte playerId)
        {
            return Roles[Role.Arsonist].PlayerIds.Contains(playerId);
        }
        public static bool IsInformant(this byte playerId)
        {
            return Roles[Role.Informant].PlayerIds.Contains(playerId);
        }
        public static bool IsTrickster(this byte playerId)
        {
            return Roles[Role.Trickster].PlayerIds.Contains(playerId);
        }
        public static bool IsOperative(this byte playerId)
        {
            return Roles[Role.Operative].PlayerIds.Contains(playerId);
        }
        public static bool IsLover(this byte playerId)
        {
            return Modifiers[ModifierType.Lovers].PlayerIds.Contains(playerId);
        }
        /// <summary>
        /// True only for exactly two holders, so a half-filled pair of one gives false.
        /// </summary>
        public static bool LoversExist()
        {
            return Modifiers[ModifierType.Lovers].PlayerIds.Count == 2;
        }
        /// <summary>
        /// Adds without a duplicate check. SetSpecialCustomRoles stops adding once it has two ids.
        /// </summary>
        public static void AddLover(byte playerId)
        {
            Modifiers[ModifierType.Lovers].PlayerIds.Add(playerId);
        }
        /// <summary>
        /// This returns null unless a full pair exists and both partner slots on LoversManager are set.
        /// It also returns null when playerId matches neither partner.
        /// </summary>
        public static PlayerControl GetLover(this byte playerId)
        {
            if (LoversExist())
            {
                // The count in Modifiers and the partner slots in LoversManager are separate
                // state, so both are checked before either partner is read.
                if (LoversManager.Lover1 != null && LoversManager.Lover2 != null)
                {
                    // A player in the pair gets the other partner back.
                    if (LoversManager.Lover1.PlayerId == playerId) return LoversManager.Lover2;
                    if (LoversManager.Lover2.PlayerId == playerId) return LoversManager.Lover1;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs a full assignment. It clears last round's lists and lover data, shuffles the
        /// players, builds a pool of rolled roles, hands pool entries to eligible players, may pick
        /// a Lovers pair, caches the Jester and the Arsonist, then broadcasts. Clearing must come
        /// first, because eligibility is read from the same lists that are being filled.
        /// </summary>
        public static void SetSpecialCustomRoles()
        {
            ClearAllRoles();

            LoversManager.ResetAllInformation();

            var allPlayers = new List<GameData.OFKOJOKOOAK>();
            for (int i = 0; i < GameData.Instance.AllPlayers.Count; i++)
            {
                allPlayers.Add(GameData.Instance.AllPlayers[i]);
            }

            var random = new System.Random();

            // Shuffles by pairing each player with a random integer and sorting on it. For keys 7,
            // 3 and 9 on players A, B and C, the order becomes B, A, C. Equal keys keep their
            // earlier order because OrderBy is stable.
            allPlayers = allPlayers.Select(x => new ValueOrderPair<GameData.OFKOJOKOOAK, int>(x, random.Next())).OrderBy(pair => pair.Order).Select(pair => pair.Value).ToList();

            var rolePool = new List<Role>();

            // Generate Roles
            var roleKeys = Roles.Keys.ToList();
            for (int r = 0; r < roleKeys.Count; r++)
            {
                RoleEntry entry = null;
                if (Roles.TryGetValue(roleKeys[r], out entry))
                {
                    // Rolls once per unit of the count option. With a Sheriff count of 2 and a
                    // chance of 50, each roll adds a Sheriff when its value from 0 to 100 is at
                    // most 50, so the pool holds zero, one or two Sheriffs. Unity's float Range
                    // can return 100 itself, so a chance of 100 always succeeds.
                    for (int i = entry.CountOption.GetValueFromReference(), k = 0; k < i; k++)
                    {
                        var chance = UnityEngine.Random.Range(0f, 100f);

                        if (chance <= entry.ChanceOption.GetValueFromReference())
                        {
                            rolePool.Add(roleKeys[r]);
                        }
                    }
                }
            }

            // Assign Roles
            for (int i = 0; i < allPlayers.Count; i++)
            {
                // Players are served in shuffled order until the pool runs out. Entries still left
                // after every player has been visited are dropped, so a role rolled into the pool
                // is not always given out.
                if (rolePool != null && rolePool.Count > 0)
                {
                    // Only living, connected non-impostors are given a role, and the
                    // HasNoSpecialRole check limits each player to one. Impostors therefore never
                    // get a custom role from this pool.
                    if (!allPlayers[i].IsDisconnected() && !allPlayers[i].IsDead() && !allPlayers[i].IsImpostor() && allPlayers[i].GetPlayerId().HasNoSpecialRole())
                    {
                        // The integer overload of Range excludes its upper bound, so the index
                        // always stays within the pool.
                        var roleIndex = UnityEngine.Random.Range(0, rolePool.Count);
                        var role = rolePool[roleIndex];
                        rolePool.RemoveAt(roleIndex);
                        Roles[role].PlayerIds.Add(allPlayers[i].GetPlayerId());
                    }
                }
            }

            // Lovers
            if (OptionReference.LoversModifier.GetBoolFromReference())
            {
                // The Lovers pair is picked only when the option is on and this roll meets its
                // chance, judged the same way as a role roll.
                var chance = UnityEngine.Random.Range(0f, 100f);
                if (chance <= OptionReference.LoversModifierChance.GetValueFromReference())
                {
                    var lovers = new List<byte>();

                    // A fresh shuffle, so the lovers are not picked in the order used for roles.
                    allPlayers = allPlayers.Select(x => new ValueOrderPair<GameData.OFKOJOKOOAK, int>(x, random.Next())).OrderBy(pair => pair.Order).Select(pair => pair.Value).ToList();

                    // impCount allows at most one impostor in the pair: after one impostor is
                    // added, later impostors are skipped. Jesters and Arsonists are left out,
                    // while other custom roles may become lovers. With fewer than two eligible
                    // players only one id is added, and LoversExist stays false.
                    var impCount = 0;
                    for (int i = 0; i < allPlayers.Count; i++)
                    {
                        if (impCount == 1 && allPlayers[i].IsImpostor())
                        {
                            continue;
                        }
                        if (!allPlayers[i].IsDisconnected() && !allPlayers[i].IsDead() && !allPlayers[i].GetPlayerId().IsJester() && !allPlayers[i].GetPlayerId().IsArsonist())
                        {
                            AddLover(allPlayers[i].GetPlayerId());
                            lovers.Add(allPlayers[i].GetPlayerId());

                            if (allPlayers[i].IsImpostor())
                            {
                                impCount++;
                            }
                        }
                        // The check comes after the add, so the loop ends as soon as the second
                        // lover joins.
                        if (lovers.Count == 2)
                        {
                            break;
                        }
                    }
                }
            }

            // Cleared first, so a round without a Jester keeps no player cached from an earlier
            // round. The search runs over AllPlayerControls and keeps only the first Jester found.
            // The Arsonist block below follows the same pattern.
            JesterState.Jester = null;
            JesterState.JesterInfo = null;
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (PlayerControl.AllPlayerControls[i].PlayerId.IsJester())
                {
                    JesterState.Jester = PlayerControl.AllPlayerControls[i];
                    JesterState.JesterInfo = JesterState.Jester.JCLEEAHKPKG;
                    break;
                }
            }

            ArsonistState.Arsonist = null;
            ArsonistState.ArsonistInfo = null;
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (PlayerControl.AllPlayerControls[i].PlayerId.IsArsonist())
                {
                    ArsonistState.Arsonist = PlayerControl.AllPlayerControls[i];
                    ArsonistState.ArsonistInfo = ArsonistState.Arsonist.JCLEEAHKPKG;
                    break;
                }
            }

            // Destroys the object left from an earlier round and nulls the reference, so later
            // null checks see that it is gone.
            if (ChatPatches.LoverToggleButtonObject != null)
            {
                UnityEngine.Object.Destroy(ChatPatches.LoverToggleButtonObject);
                ChatPatches.LoverToggleButtonObject = null;
            }

            // Sent last, once every role list, the Lovers list and the cached Jester and Arsonist
            // are final.
            RpcHandler.RpcSetRoles();
        }
    }
}
