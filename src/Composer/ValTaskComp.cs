using System;
using System.Collections.Generic;
using System.Linq;
using TownOfImpostors.Common;
using TownOfImpostors.Queues;
using TownOfImpostors.Workers;
using TownOfImpostors.Wrappers;
using UnityEngine;
using static TownOfImpostors.Composer.ValTaskComp;

namespace TownOfImpostors.Composer
{
    public static class ValTaskComp
    {
        public static Dictionary<TabAppearance, DatabasePredicateWorker> m_Listener = new();
        public static Dictionary<AdviseFlags, ListenerTask> _Printer = new();

        /// <summary>
        /// The plain crew and impostor entries are not in m_Listener. They are never counted,
        /// rolled or assigned, and only serve as GetRole's fallback results.
        /// </summary>
        public static MerchantTask tag = new()
        {
            m_DecoratorTask = 0,
            m_ConfigurationTask = "Crewmate",
            m_FactoryTask = new UnityEngine.Color(1f, 1f, 1f, 1f),
            m_TokenTask = "FFFFFFFF",
            specificationTask = $"Complete all your tasks",
            threadTask = true,
            m_ObserverTask = $" was a Crewmate.",
        };
        public static MerchantTask m_Template = new()
        {
            m_DecoratorTask = 1,
            m_ConfigurationTask = "Impostor",
            m_FactoryTask = new UnityEngine.Color(1f, 0f, 0f, 1f),
            m_TokenTask = "FF0000FF",
            specificationTask = $"Kill all the crewmates",
            threadTask = false,
            m_ObserverTask = $" was an Impostor.",
        };
        public class MerchantTask
        {
            public int m_DecoratorTask;
            public string m_ConfigurationTask;
            public UnityEngine.Color m_FactoryTask;
            public string m_TokenTask;
            public string specificationTask;
            public bool threadTask;
            public string m_ObserverTask;
            public string m_StrategyTask;
        }
        public class DatabasePredicateWorker
        {
            public MerchantTask descriptorTask;
            public List<byte> m_RefTask;
            public LcidList _SystemTask;
            public LcidList _ProccesorTask;
        }
        public class ListenerTask
        {
            public int printerTask;
            public string m_TagTask;
            public UnityEngine.Color templateTask;
            public string _VisitorTask;
            public List<byte> m_StateTask;
        }
        /// <summary>
        /// This uses Add, so calling it twice throws on the duplicate keys. It must run once before
        /// any role check or assignment.
        /// </summary>
        public static void LoadCustomRoles()
        {
            m_Listener.Add(TabAppearance.Sheriff, new DatabasePredicateWorker()
            {
                descriptorTask = new MerchantTask()
                {
                    m_DecoratorTask = 2,
                    m_ConfigurationTask = "Sheriff",
                    m_FactoryTask = new UnityEngine.Color(1f, 0.63f, 0f, 1f),
                    m_TokenTask = "FFA100FF",
                    specificationTask = $"Find and shoot the [{m_Template.m_TokenTask}]Impostor",
                    threadTask = true,
                    m_ObserverTask = $" was a [FFA100FF]Sheriff[FFFFFFFF].",
                    m_StrategyTask = $"[FFA100FF]You are a Sheriff \nFind and shoot the Impostor[FFFFFFFF]",
                },
                m_RefTask = new List<byte>(),
                _SystemTask = LcidList.SheriffCount,
                _ProccesorTask = LcidList.SheriffChance,
            });

            m_Listener.Add(TabAppearance.Doctor, new DatabasePredicateWorker()
            {
                descriptorTask = new MerchantTask()
                {
                    m_DecoratorTask = 3,
                    m_ConfigurationTask = "Doctor",
                    m_FactoryTask = new UnityEngine.Color(0.12941177f, 0.25882354f, 1f, 1f),
                    m_TokenTask = "2142FFFF",
                    specificationTask = $"You can revive the [FF0000FF]Dead",
                    threadTask = true,
                    m_ObserverTask = $" was a [2142FFFF]Doctor[FFFFFFFF].",
                    m_StrategyTask = $"[2142FFFF]You are a Doctor \nYou can revive dead bodies[FFFFFFFF]",
                },
                m_RefTask = new List<byte>(),
                _SystemTask = LcidList.DoctorCount,
                _ProccesorTask = LcidList.DoctorChance,
            });

            m_Listener.Add(TabAppearance.Jester, new DatabasePredicateWorker()
            {
                descriptorTask = new MerchantTask()
                {
                    m_DecoratorTask = 4,
                    m_ConfigurationTask = "Jester",
                    m_FactoryTask = new UnityEngine.Color(0.8901961f, 0.21176471f, 0.7647059f, 1f),
                    m_TokenTask = "E336C3FF",
                    specificationTask = $"Get yourself ejected to win",
                    threadTask = false,
                    m_ObserverTask = $" was a [E336C3FF]Jester[FFFFFFFF].",
                    m_StrategyTask = $"[E336C3FF]You are a Jester \nGet yourself ejected to win[FFFFFFFF]",
                },
                m_RefTask = new List<byte>(),
                _SystemTask = LcidList.JesterToggle,
                _ProccesorTask = LcidList.JesterChance,
            });

            m_Listener.Add(TabAppearance.Agent, new DatabasePredicateWorker()
            {
                descriptorTask = new MerchantTask()
                {
                    m_DecoratorTask = 5,
                    m_ConfigurationTask = "Agent",
                    m_FactoryTask = new UnityEngine.Color(0.38f, 0.69f, 1f, 1f),
                    m_TokenTask = "63B1FFFF",
                    specificationTask = $"Access map intel anywhere",
                    threadTask = true,
                    m_ObserverTask = $" was an [63B1FFFF]Agent[FFFFFFFF].",
                    m_StrategyTask = $"[63B1FFFF]You are an Agent \nAccess Map Intel from anywhere[FFFFFFFF]",
                },
                m_RefTask = new List<byte>(),
                _SystemTask = LcidList.AgentCount,
                _ProccesorTask = LcidList.AgentChance,
            });

            m_Listener.Add(TabAppearance.Detective, new DatabasePredicateWorker()
            {
                descriptorTask = new MerchantTask()
                {
                    m_DecoratorTask = 6,
                    m_ConfigurationTask = "Detective",
                    m_FactoryTask = new UnityEngine.Color(0.7019608f, 0.29411766f, 0.13333334f, 1f),
                    m_TokenTask = "B34B22FF",
                    specificationTask = $"You can see footprints",
                    threadTask = true,
                    m_ObserverTask = $" was a [B34B22FF]Detective[FFFFFFFF].",
                    m_StrategyTask = $"[B34B22FF]You are a Detective \nInvestigate footsteps \nReport bodies for more information[FFFFFFFF]",
                },
                m_RefTask = new List<byte>(),
                _SystemTask = LcidList.DetectiveCount,
                _ProccesorTask = LcidList.DetectiveChance,
            });

            m_Listener.Add(TabAppearance.Plumber, new DatabasePredicateWorker()
            {
                descriptorTask = new MerchantTask()
                {
                    m_DecoratorTask = 7,
                    m_ConfigurationTask = "Plumber",
                    m_FactoryTask = new UnityEngine.Color(0.85f, 0.98f, 0.03f, 1f),
                    m_TokenTask = "DBFC03FF",
                    specificationTask = $"You can use vents",
                    threadTask = true,
                    m_ObserverTask = $" was a [DBFC03FF]Plumber[FFFFFFFF].",
                    m_StrategyTask = $"[DBFC03FF]You are a Plumber \nYou can use vents to travel around[FFFFFFFF]",
                },
                m_RefTask = new List<byte>(),
                _SystemTask = LcidList.PlumberCount,
                _ProccesorTask = LcidList.PlumberChance,
            });

            m_Listener.Add(TabAppearance.Arsonist, new DatabasePredicateWorker()
            {
                descriptorTask = new MerchantTask()
                {
                    m_DecoratorTask = 8,
                    m_ConfigurationTask = "Arsonist",
                    m_FactoryTask = new UnityEngine.Color(0.9490196f, 0.31764707f, 0.14117648f, 1f),
                    m_TokenTask = "F25124FF",
                    specificationTask = $"Douse everyone then ignite to win",
                    threadTask = false,
                    m_ObserverTask = $" was an [F25124FF]Arsonist[FFFFFFFF].",
                    m_StrategyTask = $"[F25124FF]You are an Arsonist \nDouse everyone \nThen ignite them all to win[FFFFFFFF]",
                },
                m_RefTask = new List<byte>(),
                _SystemTask = LcidList.ArsonistToggle,
                _ProccesorTask = LcidList.ArsonistChance,
            });

            m_Listener.Add(TabAppearance.Informant, new DatabasePredicateWorker()
            {
                descriptorTask = new MerchantTask()
                {
                    m_DecoratorTask = 9,
                    m_ConfigurationTask = "Informant",
                    m_FactoryTask = new UnityEngine.Color(0.023529412f, 0.54901963f, 0.14509805f, 1f),
                    m_TokenTask = "068C25FF",
                    specificationTask = $"Finish ALL tasks to see [FF0000FF]Impostors",
                    threadTask = true,
                    m_ObserverTask = $" was an [068C25FF]Informant[FFFFFFFF].",
                    m_StrategyTask = $"[068C25FF]You are an Informant \nFinish all your tasks \nThen see the Impostors[FFFFFFFF]",
                },
                m_RefTask = new List<byte>(),
                _SystemTask = LcidList.InformantCount,
                _ProccesorTask = LcidList.InformantChance,
            });

            m_Listener.Add(TabAppearance.Trickster, new DatabasePredicateWorker()
            {
                descriptorTask = new MerchantTask()
                {
                    m_DecoratorTask = 10,
                    m_ConfigurationTask = "Trickster",
                    m_FactoryTask = new UnityEngine.Color(0.6901961f, 0.6901961f, 0.6901961f, 1f),
                    m_TokenTask = "B0B0B0FF",
                    specificationTask = $"Create Decoys to trick the [FF0000FF]Impostors",
                    threadTask = true,
                    m_ObserverTask = $" was a [B0B0B0FF]Trickster[FFFFFFFF].",
                    m_StrategyTask = $"[B0B0B0FF]You are a Trickster \nCreate Decoys \nTrick the Impostors[FFFFFFFF]",
                },
                m_RefTask = new List<byte>(),
                _SystemTask = LcidList.TricksterCount,
                _ProccesorTask = LcidList.TricksterChance,
            });

            m_Listener.Add(TabAppearance.Operative, new DatabasePredicateWorker()
            {
                descriptorTask = new MerchantTask()
                {
                    m_DecoratorTask = 11,
                    m_ConfigurationTask = "Operative",
                    m_FactoryTask = new UnityEngine.Color(0.13333334f, 0.45882353f, 0.54509807f, 1f),
                    m_TokenTask = "22758BFF",
                    specificationTask = $"Place down gadgets to track others",
                    threadTask = true,
                    m_ObserverTask = $" was an [22758BFF]Operative[FFFFFFFF].",
                    m_StrategyTask = $"[22758BFF]You are an Operative \nPlace down Gadgets \nTrack other Players[FFFFFFFF]",
                },
                m_RefTask = new List<byte>(),
                _SystemTask = LcidList.OperativeCount,
                _ProccesorTask = LcidList.OperativeChance,
            });
        }
        public static void LoadModifiers()
        {
            _Printer.Add(AdviseFlags.Lovers, new ListenerTask()
            {
                printerTask = 0,
                m_TagTask = "Lovers",
                templateTask = new UnityEngine.Color(1f, 0.36862746f, 0.8627451f, 1f),
                _VisitorTask = "FF5EDCFF",
                m_StateTask = new List<byte>(),
            });
        }

        /// <summary>
        /// The lists are cleared in place rather than replaced, so the dictionary entries and their
        /// entry objects remain the same instances.
        /// </summary>
        public static void ClearAllRoles()
        {
            var roleKeys = m_Listener.Keys.ToList();
            for (int i = 0; i < roleKeys.Count; i++)
            {
                DatabasePredicateWorker worker = null;
                if (m_Listener.TryGetValue(roleKeys[i], out worker))
                {
                    worker.m_RefTask.Clear();
                }
            }

            var modifierKeys = _Printer.Keys.ToList();
            for (int i = 0; i < modifierKeys.Count; i++)
            {
                ListenerTask modifier = null;
                if (_Printer.TryGetValue(modifierKeys[i], out modifier))
                {
                    modifier.m_StateTask.Clear();
                }
            }
        }

        /// <summary>
        /// This returns true when the id appears in no role list. Impostors with no custom role
        /// also return true.
        /// </summary>
        public static bool HasNoSpecialRole(this byte playerId)
        {
            var roleKeys = m_Listener.Keys.ToList();
            for (int i = 0; i < roleKeys.Count; i++)
            {
                DatabasePredicateWorker worker = null;
                if (m_Listener.TryGetValue(roleKeys[i], out worker))
                {
                    if (worker.m_RefTask.Contains(playerId))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Custom roles take priority. Otherwise the player falls back to Crewmate, or to Impostor
        /// when the player is an impostor or the id matches no player.
        /// </summary>
        public static TabAppearance GetRole(this byte playerId)
        {
            var player = playerId.GetPlayerById();
            var roleKeys = m_Listener.Keys.ToList();
            for (int i = 0; i < roleKeys.Count; i++)
            {
                DatabasePredicateWorker worker = null;
                if (m_Listener.TryGetValue(roleKeys[i], out worker))
                {
                    if (worker.m_RefTask.Contains(playerId))
                    {
                        return roleKeys[i];
                    }
                }
            }

            return player != null && !player.IsImpostor() ? TabAppearance.Crewmate : TabAppearance.Impostor;
        }
        /// <summary>
        /// These checks index the dictionary directly, so they throw if LoadCustomRoles has not
        /// run. The same applies to IsLover and the other lover helpers before LoadModifiers.
        /// </summary>
        public static bool IsAgent(this byte playerId)
        {
            return m_Listener[TabAppearance.Agent].m_RefTask.Contains(playerId);
        }
        public static bool IsSheriff(this byte playerId)
        {
            return m_Listener[TabAppearance.Sheriff].m_RefTask.Contains(playerId);
        }
        public static bool IsDoctor(this byte playerId)
        {
            return m_Listener[TabAppearance.Doctor].m_RefTask.Contains(playerId);
        }
        public static bool IsJester(this byte playerId)
        {
            return m_Listener[TabAppearance.Jester].m_RefTask.Contains(playerId);
        }
        public static bool IsDetective(this byte playerId)
        {
            return m_Listener[TabAppearance.Detective].m_RefTask.Contains(playerId);
        }
        public static bool IsPlumber(this byte playerId)
        {
            return m_Listener[TabAppearance.Plumber].m_RefTask.Contains(playerId);
        }
        public static bool IsArsonist(this byte playerId)
        {
            return m_Listener[TabAppearance.Arsonist].m_RefTask.Contains(playerId);
        }
        public static bool IsInformant(this byte playerId)
        {
            return m_Listener[TabAppearance.Informant].m_RefTask.Contains(playerId);
        }
        public static bool IsTrickster(this byte playerId)
        {
            return m_Listener[TabAppearance.Trickster].m_RefTask.Contains(playerId);
        }
        public static bool IsOperative(this byte playerId)
        {
            return m_Listener[TabAppearance.Operative].m_RefTask.Contains(playerId);
        }
        public static bool IsLover(this byte playerId)
        {
            return _Printer[AdviseFlags.Lovers].m_StateTask.Contains(playerId);
        }
        public static bool LoversExist()
        {
            // This is true only for exactly two entries. A single leftover entry from an
            // incomplete draw does not count as a pair.
            return _Printer[AdviseFlags.Lovers].m_StateTask.Count == 2;
        }
        public static void AddLover(byte playerId)
        {
            _Printer[AdviseFlags.Lovers].m_StateTask.Add(playerId);
        }
        /// <summary>
        /// This returns null unless a full pair exists and both partner slots on LoversManager are set.
        /// It also returns null when playerId matches neither partner.
        /// </summary>
        public static PlayerControl GetLover(this byte playerId)
        {
            if (LoversExist())
            {
                if (Customer._Candidate != null && Customer.item != null)
                {
                    if (Customer._Candidate.PlayerId == playerId) return Customer.item;
                    if (Customer.item.PlayerId == playerId) return Customer._Candidate;
                }
            }
            return null;
        }

        public static void SetSpecialCustomRoles()
        {
            // Every role and modifier list is emptied first. Without this, HasNoSpecialRole would
            // treat players from the previous game as taken, and the lovers list could grow past
            // two.
            ClearAllRoles();

            Customer.ResetAllInformation();

            var allPlayers = new List<GameData.OFKOJOKOOAK>();
            for (int i = 0; i < GameData.Instance.AllPlayers.Count; i++)
            {
                allPlayers.Add(GameData.Instance.AllPlayers[i]);
            }

            var randomNumbers = new System.Random();

            // The players are sorted by a random integer key, which shuffles them. Assignment
            // order then follows the shuffle instead of the game's player order.
            allPlayers = allPlayers.Select(x => new Tests<GameData.OFKOJOKOOAK, int>(x, randomNumbers.Next())).OrderBy(pair => pair.PatchTests).Select(pair => pair.AssetTests).ToList();

            var roles = new List<TabAppearance>();

            // Generate Roles
            var roleKeys = m_Listener.Keys.ToList();
            for (int r = 0; r < roleKeys.Count; r++)
            {
                DatabasePredicateWorker worker = null;
                if (m_Listener.TryGetValue(roleKeys[r], out worker))
                {
                    // The count is read once into i before the loop starts, so a zero or negative
                    // count adds no slots for this role.
                    for (int i = worker._SystemTask.GetValueFromReference(), k = 0; k < i; k++)
                    {
                        var chance = UnityEngine.Random.Range(0f, 100f);

                        if (chance <= worker._ProccesorTask.GetValueFromReference())
                        {
                            roles.Add(roleKeys[r]);
                        }
                    }
                }
            }

            // Assign Roles
            for (int i = 0; i < allPlayers.Count; i++)
            {
                if (roles != null && roles.Count > 0)
                {
                    // Only connected, living, non-impostor players with no custom role yet can
                    // take a role. Each player therefore holds at most one entry across all role
                    // lists.
                    if (!allPlayers[i].IsDisconnected() && !allPlayers[i].IsDead() && !allPlayers[i].IsImpostor() && allPlayers[i].GetPlayerId().HasNoSpecialRole())
                    {
                        // The integer overload of Range excludes its upper bound, so the index
                        // always stays within roles.Count.
                        var randomRole = UnityEngine.Random.Range(0, roles.Count);
                        var role = roles[randomRole];
                        // Each drawn role is removed from the pool, so the pool's size caps how
                        // many players get a role. Leftover roles stay unassigned when there are
                        // fewer eligible players than roles.
                        roles.RemoveAt(randomRole);
                        m_Listener[role].m_RefTask.Add(allPlayers[i].GetPlayerId());
                    }
                }
            }

            // Lovers
            if (LcidList.LoversModifier.GetBoolFromReference())
            {
                var chance = UnityEngine.Random.Range(0f, 100f);
                if (chance <= LcidList.LoversModifierChance.GetValueFromReference())
                {
                    var lovers = new List<byte>();

                    // The lovers draw reshuffles the players so that a pair is not biased toward
                    // those who drew roles earlier in the first pass.
                    allPlayers = allPlayers.Select(x => new Tests<GameData.OFKOJOKOOAK, int>(x, randomNumbers.Next())).OrderBy(pair => pair.PatchTests).Select(pair => pair.AssetTests).ToList();

                    var impCount = 0;
                    for (int i = 0; i < allPlayers.Count; i++)
                    {
                        // After one impostor has joined, any further impostors are skipped, so the
                        // pair never holds two impostors.
                        if (impCount == 1 && allPlayers[i].IsImpostor())
                        {
                            continue;
                        }
                        // Jesters and arsonists are never made lovers. Every other living,
                        // connected player is eligible, whether or not they hold a custom role.
                        if (!allPlayers[i].IsDisconnected() && !allPlayers[i].IsDead() && !allPlayers[i].GetPlayerId().IsJester() && !allPlayers[i].GetPlayerId().IsArsonist())
                        {
                            AddLover(allPlayers[i].GetPlayerId());
                            lovers.Add(allPlayers[i].GetPlayerId());

                            if (allPlayers[i].IsImpostor())
                            {
                                impCount++;
                            }
                        }
                        // The check sits outside the eligibility test, so ineligible players keep
                        // the scan going until two lovers are chosen. With fewer than two eligible
                        // players, the list can end with one entry, and LoversExist then returns
                        // false.
                        if (lovers.Count == 2)
                        {
                            break;
                        }
                    }
                }
            }

            // The holders are reset before searching, so a game with no jester leaves them null
            // rather than pointing at the last game's player. Only the first jester found is
            // stored.
            ProcessPredicateWorker.Jester = null;
            ProcessPredicateWorker.JesterInfo = null;
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (PlayerControl.AllPlayerControls[i].PlayerId.IsJester())
                {
                    ProcessPredicateWorker.Jester = PlayerControl.AllPlayerControls[i];
                    ProcessPredicateWorker.JesterInfo = ProcessPredicateWorker.Jester.JCLEEAHKPKG;
                    break;
                }
            }

            // The same reset applies to the arsonist: null when there is none, otherwise the first
            // match.
            Field._Rule = null;
            Field._Param = null;
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (PlayerControl.AllPlayerControls[i].PlayerId.IsArsonist())
                {
                    Field._Rule = PlayerControl.AllPlayerControls[i];
                    Field._Param = Field._Rule.JCLEEAHKPKG;
                    break;
                }
            }

            if (ChatPatches.LoverToggleButtonObject != null)
            {
                UnityEngine.Object.Destroy(ChatPatches.LoverToggleButtonObject);
                ChatPatches.LoverToggleButtonObject = null;
            }

            // Roles are sent only after every local list and holder is final, so the broadcast
            // reflects the complete assignment.
            StructPredicate.RpcSetRoles();
        }
    }
}
