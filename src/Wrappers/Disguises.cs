/*
 * Keeps the shared disguise state for players: the look each player had when first recorded, and a
 * map from each disguised player's id to the id of the player they appear as. AddOriginalLook
 * captures one player's look and StoreOriginalLooks captures every player's; a player already
 * recorded keeps its first entry. IsDisguised and GetDisguise read the map. ClearAllDisguises
 * writes the recorded looks back onto disguised players and then points every map entry back to
 * its own player. Reset runs that restore before emptying both dictionaries, because the restore
 * reads OriginalLooks.
 */
using System.Collections.Generic;
using System.Linq;
using TownOfImpostors.Common;
using TownOfImpostors.Composer;
using TownOfImpostors.Queues;
using UnityEngine;

namespace TownOfImpostors.Wrappers
{
    public static class Disguises
    {

        /// <summary>
        /// A snapshot of a player's appearance, used to undo a disguise; NameColor is whatever
        /// color the name text shows at capture time.
        /// </summary>
        public class OriginalLook
        {
            public int ColorId;
            public uint SkinId;
            public uint HatId;
            public uint PetId;
            public string Name;
            public Color NameColor;
        }
        /// <summary>
        /// Records refPlayer's current look unless its id already has an entry. A capture taken
        /// while the player is disguised stores the disguise, and a later restore would reapply it.
        /// </summary>
        public static void AddOriginalLook(PlayerControl refPlayer)
        {
            // Returns without recording anything if the public dictionary has been set to null.
            if (OriginalLooks == null) return;

            if (!OriginalLooks.ContainsKey(refPlayer.PlayerId))
            {
                OriginalLooks.Add(refPlayer.PlayerId, new OriginalLook()
                {
                    ColorId = PlayerExtensions.GetColorId(refPlayer),
                    SkinId = PlayerExtensions.GetSkinId(refPlayer),
                    HatId = PlayerExtensions.GetHatId(refPlayer),
                    PetId = PlayerExtensions.GetPetId(refPlayer),
                    Name = PlayerExtensions.GetPlayerName(refPlayer),
                    NameColor = refPlayer.nameText.Color
                });
            }
        }
        /// <summary>
        /// True whenever DisguisedAs has any entry for the id, including one that maps the player
        /// to itself, as ResetCurrentDisguises leaves it.
        /// </summary>
        public static bool IsDisguised(this PlayerControl playerControl)
        {
            return DisguisedAs.ContainsKey(playerControl.PlayerId);
        }
        public static bool IsDisguised(this GameData.OFKOJOKOOAK playerInfo)
        {
            return DisguisedAs.ContainsKey(PlayerExtensions.GetPlayerId(playerInfo));
        }
        /// <summary>
        /// Resolves the id of the player this one appears as. The dictionary indexer throws
        /// KeyNotFoundException when there is no entry, so check IsDisguised first.
        /// </summary>
        public static PlayerControl GetDisguise(this PlayerControl playerControl)
        {
            return Utils.GetPlayerById(DisguisedAs[playerControl.PlayerId]);
        }
        /// <summary>
        /// Same lookup as the PlayerControl overload, keyed by the id read from the player info.
        /// </summary>
        public static PlayerControl GetDisguise(this GameData.OFKOJOKOOAK playerInfo)
        {
            return Utils.GetPlayerById(DisguisedAs[PlayerExtensions.GetPlayerId(playerInfo)]);
        }
        public static Dictionary<byte, OriginalLook> OriginalLooks = new Dictionary<byte, OriginalLook>();
        /// <summary>
        /// The key is the disguised player's id and the value is the id of the player whose look
        /// they show; for example, 3 → 7 means player 3 looks like player 7.
        /// </summary>
        public static Dictionary<byte, byte> DisguisedAs = new Dictionary<byte, byte>();
        /// <summary>
        /// Does the same capture as AddOriginalLook for each non-null player, so players already
        /// recorded keep their earlier look.
        /// </summary>
        public static void StoreOriginalLooks()
        {
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (PlayerControl.AllPlayerControls[i] != null)
                {
                    if (!OriginalLooks.ContainsKey(PlayerControl.AllPlayerControls[i].PlayerId))
                    {
                        OriginalLooks.Add(PlayerControl.AllPlayerControls[i].PlayerId, new OriginalLook()
                        {
                            ColorId = PlayerExtensions.GetColorId(PlayerControl.AllPlayerControls[i]),
                            SkinId = PlayerExtensions.GetSkinId(PlayerControl.AllPlayerControls[i]),
                            HatId = PlayerExtensions.GetHatId(PlayerControl.AllPlayerControls[i]),
                            PetId = PlayerExtensions.GetPetId(PlayerControl.AllPlayerControls[i]),
                            Name = PlayerExtensions.GetPlayerName(PlayerControl.AllPlayerControls[i]),
                            NameColor = PlayerControl.AllPlayerControls[i].nameText.Color
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Reset sets this to null; nothing else in this class writes it.
        /// </summary>
        public static PlayerControl SampledPlayer = null;
        public static bool LocalDisguiseActive = false;
        /// <summary>
        /// Restores the recorded look on every player with an entry in DisguisedAs, then maps each
        /// of them back to themselves.
        /// </summary>
        public static void ClearAllDisguises()
        {
            LocalDisguiseActive = false;
            if (OriginalLooks != null)
            {
                List<byte> playerIds = OriginalLooks.Keys.ToList();

                for (int i = 0; i < playerIds.Count; i++)
                {
                    // For each recorded id, scans the players for the matching one. A player is
                    // restored only if it has player data, an entry in DisguisedAs and a recorded
                    // look.
                    for (int j = 0; j < PlayerControl.AllPlayerControls.Count; j++)
                    {
                        if (PlayerExtensions.PlayerDataNotNull(PlayerControl.AllPlayerControls[j]))
                        {
                            if (PlayerControl.AllPlayerControls[j].IsDisguised())
                            {
                                if (PlayerControl.AllPlayerControls[j].PlayerId == playerIds[i])
                                {
                                    PlayerControl.AllPlayerControls[j].SetColor(OriginalLooks[playerIds[i]].ColorId);
                                    PlayerControl.AllPlayerControls[j].SetSkin(OriginalLooks[playerIds[i]].SkinId);
                                    // The hat is applied with the recorded color id as its second
                                    // argument.
                                    PlayerControl.AllPlayerControls[j].SetHat(OriginalLooks[playerIds[i]].HatId, OriginalLooks[playerIds[i]].ColorId);
                                    PlayerControl.AllPlayerControls[j].SetPet(OriginalLooks[playerIds[i]].PetId);
                                    PlayerControl.AllPlayerControls[j].SetName(OriginalLooks[playerIds[i]].Name, false);
                                    PlayerControl.AllPlayerControls[j].nameText.Color = OriginalLooks[playerIds[i]].NameColor;
                                    // While CommsAnonymity.IsActive is set, restored pets are made fully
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
                                    // Each recorded id matches at most one player, so the scan
                                    // stops at the first match.
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Runs after the restore loop, because that loop picks players by their DisguisedAs
            // entries and these entries still exist afterwards.
            ResetCurrentDisguises();
        }
        public static void ResetCurrentDisguises()
        {
            if (DisguisedAs != null)
            {
                // The keys are copied to a list so values can be written inside the loop without
                // enumerating the dictionary being changed. For example, {3→7, 5→2} becomes {3→3,
                // 5→5}.
                List<byte> playerIds = DisguisedAs.Keys.ToList();

                for (int i = 0; i < playerIds.Count; i++)
                {
                    DisguisedAs[playerIds[i]] = playerIds[i];
                }
            }
        }
        public static void Reset()
        {
            // The restore has to run before OriginalLooks is cleared, because it reads the
            // recorded looks.
            ClearAllDisguises();
            SampledPlayer = null;
            OriginalLooks.Clear();
            // After this, IsDisguised is false for every player until new entries are added.
            DisguisedAs.Clear();
            LocalDisguiseActive = false;
        }
    }
}
