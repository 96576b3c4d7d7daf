using System.Collections.Generic;
using System.Linq;
using TownOfImpostors.Common;
using TownOfImpostors.Composer;
using TownOfImpostors.Queues;
using UnityEngine;

namespace TownOfImpostors.Wrappers
{
    public static class Mapping
    {

        /// <summary>
        /// Snapshot of one player's look taken before any disguise, used to put it back later.
        /// </summary>
        public class AttrTask
        {
            public int _CodeTask;
            public uint rulesTask;
            public uint m_MappingTask;
            public uint expressionTask;
            public string _ComparatorTask;
            public Color m_AdvisorTask;
        }
        public static void AddOriginalLook(PlayerControl refPlayer)
        {
            // The map is only null if something sets it to null; an empty map still records.
            if (expression == null) return;

            // First snapshot wins: a player already recorded keeps the look captured earlier, so
            // calling this while disguised cannot overwrite the true look.
            if (!expression.ContainsKey(refPlayer.PlayerId))
            {
                expression.Add(refPlayer.PlayerId, new AttrTask()
                {
                    _CodeTask = PlayerExtensions.GetColorId(refPlayer),
                    rulesTask = PlayerExtensions.GetSkinId(refPlayer),
                    m_MappingTask = PlayerExtensions.GetHatId(refPlayer),
                    expressionTask = PlayerExtensions.GetPetId(refPlayer),
                    _ComparatorTask = PlayerExtensions.GetPlayerName(refPlayer),
                    m_AdvisorTask = refPlayer.nameText.Color
                });
            }
        }
        public static bool IsDisguised(this PlayerControl playerControl)
        {
            // Any entry counts as disguised, even one mapping a player to itself after
            // ResetCurrentDisguises.
            return m_Comparator.ContainsKey(playerControl.PlayerId);
        }
        public static bool IsDisguised(this GameData.OFKOJOKOOAK playerInfo)
        {
            return m_Comparator.ContainsKey(PlayerExtensions.GetPlayerId(playerInfo));
        }
        public static PlayerControl GetDisguise(this PlayerControl playerControl)
        {
            // Throws KeyNotFoundException when the player has no entry; check IsDisguised first.
            return Utils.GetPlayerById(m_Comparator[playerControl.PlayerId]);
        }
        public static PlayerControl GetDisguise(this GameData.OFKOJOKOOAK playerInfo)
        {
            return Utils.GetPlayerById(m_Comparator[PlayerExtensions.GetPlayerId(playerInfo)]);
        }
        /// <summary>
        /// Keyed by player id; holds each player's original look.
        /// </summary>
        public static Dictionary<byte, AttrTask> expression = new Dictionary<byte, AttrTask>();
        /// <summary>
        /// Maps a player id to the id of the player whose look they wear. An id mapped to itself is
        /// a player back in their own look.
        /// </summary>
        public static Dictionary<byte, byte> m_Comparator = new Dictionary<byte, byte>();
        /// <summary>
        /// Records every present player not already recorded; players recorded earlier keep their
        /// first snapshot.
        /// </summary>
        public static void StoreOriginalLooks()
        {
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (PlayerControl.AllPlayerControls[i] != null)
                {
                    if (!expression.ContainsKey(PlayerControl.AllPlayerControls[i].PlayerId))
                    {
                        expression.Add(PlayerControl.AllPlayerControls[i].PlayerId, new AttrTask()
                        {
                            _CodeTask = PlayerExtensions.GetColorId(PlayerControl.AllPlayerControls[i]),
                            rulesTask = PlayerExtensions.GetSkinId(PlayerControl.AllPlayerControls[i]),
                            m_MappingTask = PlayerExtensions.GetHatId(PlayerControl.AllPlayerControls[i]),
                            expressionTask = PlayerExtensions.GetPetId(PlayerControl.AllPlayerControls[i]),
                            _ComparatorTask = PlayerExtensions.GetPlayerName(PlayerControl.AllPlayerControls[i]),
                            m_AdvisorTask = PlayerControl.AllPlayerControls[i].nameText.Color
                        });
                    }
                }
            }
        }
        public static PlayerControl _Advisor = null;
        public static bool _Exception = false;
        /// <summary>
        /// Restores the recorded look on every player with an entry in m_Comparator, then maps each
        /// of them back to themselves.
        /// </summary>
        public static void ClearAllDisguises()
        {
            _Exception = false;
            if (expression != null)
            {
                // Keys are copied to a list so the dictionary is not enumerated while the loop
                // runs.
                List<byte> list = expression.Keys.ToList();

                for (int i = 0; i < list.Count; i++)
                {
                    for (int j = 0; j < PlayerControl.AllPlayerControls.Count; j++)
                    {
                        if (PlayerExtensions.PlayerDataNotNull(PlayerControl.AllPlayerControls[j]))
                        {
                            // Only players with a disguise entry are restored; recorded players
                            // without one keep their current look.
                            if (PlayerControl.AllPlayerControls[j].IsDisguised())
                            {
                                if (PlayerControl.AllPlayerControls[j].PlayerId == list[i])
                                {
                                    PlayerControl.AllPlayerControls[j].SetColor(expression[list[i]]._CodeTask);
                                    PlayerControl.AllPlayerControls[j].SetSkin(expression[list[i]].rulesTask);
                                    // The hat takes the original colour id as well, so it must
                                    // match the colour restored just above.
                                    PlayerControl.AllPlayerControls[j].SetHat(expression[list[i]].m_MappingTask, expression[list[i]]._CodeTask);
                                    PlayerControl.AllPlayerControls[j].SetPet(expression[list[i]].expressionTask);
                                    PlayerControl.AllPlayerControls[j].SetName(expression[list[i]]._ComparatorTask, false);
                                    PlayerControl.AllPlayerControls[j].nameText.Color = expression[list[i]].m_AdvisorTask;
                                    // While CommsAnonymity.val is set, restored pets are made fully
                                    // transparent (alpha 0) and handed to CommsAnonymity.
                                    if (PlayerControl.AllPlayerControls[j].CurrentPet != null && Workers.CommsAnonymity.IsActive)
                                    {
                                        if (PlayerControl.AllPlayerControls[j].CurrentPet.rend != null)
                                        {
                                            Workers.CommsAnonymity.AddRenderer(PlayerControl.AllPlayerControls[j].CurrentPet.rend);
                                            PlayerControl.AllPlayerControls[j].CurrentPet.rend.color = new Color(1f, 1f, 1f, 0f);
                                        }

                                        if (PlayerControl.AllPlayerControls[j].CurrentPet.shadowRend != null)
                                        {
                                            Workers.CommsAnonymity.AddRenderer(PlayerControl.AllPlayerControls[j].CurrentPet.shadowRend);
                                            PlayerControl.AllPlayerControls[j].CurrentPet.shadowRend.color = new Color(1f, 1f, 1f, 0f);
                                        }
                                    }
                                    // Player ids are unique, so the inner search stops at the
                                    // first match.
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Entries are kept rather than removed, so IsDisguised stays true afterwards.
            ResetCurrentDisguises();
        }
        public static void ResetCurrentDisguises()
        {
            if (m_Comparator != null)
            {
                List<byte> list = m_Comparator.Keys.ToList();

                for (int i = 0; i < list.Count; i++)
                {
                    // Assigning to existing keys does not change the key set, so editing inside
                    // this loop is allowed.
                    m_Comparator[list[i]] = list[i];
                }
            }
        }
        public static void Reset()
        {
            // Must run before the maps are cleared, since restoring reads both of them.
            ClearAllDisguises();
            _Advisor = null;
            expression.Clear();
            m_Comparator.Clear();
            _Exception = false;
        }
    }
}
