/*
 * Extension methods that give readable accessors over the player record. Each getter or setter has
 * a PlayerControl overload that goes through its JCLEEAHKPKG record and a PlayerInfo overload that
 * uses the record directly, so both paths read and write the same field. The name helpers keep a
 * displayed name as a first line of plain name and an optional second line of role name, and write
 * it to both the record and nameText. SetupName picks a role's info and applies color then text,
 * and ResetName undoes both by restoring white and cutting the name back to its first line.
 */
using System;
using UnityEngine;
using TownOfImpostors.Composer;
using TownOfImpostors.Queues;
using PlayerInfo = GameData.OFKOJOKOOAK;

namespace TownOfImpostors.Common
{
    public static class PlayerExtensions
    {
        /// <summary>
        /// Being an extension method, this can be called on a null reference and then returns
        /// false; it also returns false when the control has no JCLEEAHKPKG record. The
        /// PlayerControl overloads below dereference that record without a check, so callers such
        /// as the ship status patches test this first.
        /// </summary>
        public static bool PlayerDataNotNull(this PlayerControl playerControl) => playerControl != null && playerControl.JCLEEAHKPKG != null;

        public static SpriteRenderer GetPlayerRenderer(this PlayerControl playerControl) => playerControl.LNMJKMLHMIM;

        public static PlayerInfo GetPlayerInfo(this PlayerControl playerControl) => playerControl.JCLEEAHKPKG;

        public static PlayerControl GetPlayerControl(this PlayerInfo playerInfo) => playerInfo.HGBCDDFNCAC;

        public static bool IsDisconnected(this PlayerControl playerControl) => playerControl.JCLEEAHKPKG.GBPMEHJFECK;

        public static bool IsDisconnected(this PlayerInfo playerInfo) => playerInfo.GBPMEHJFECK;

        public static byte GetPlayerId(this PlayerControl playerControl) => playerControl.JCLEEAHKPKG.GMBAIPNOKLP;

        public static byte GetPlayerId(this PlayerInfo playerInfo) => playerInfo.GMBAIPNOKLP;

        public static void SetPlayerId(this PlayerControl playerControl, byte value) => playerControl.JCLEEAHKPKG.GMBAIPNOKLP = value;

        public static void SetPlayerId(this PlayerInfo playerInfo, byte value) => playerInfo.GMBAIPNOKLP = value;

        public static string GetPlayerName(this PlayerControl playerControl) => playerControl.JCLEEAHKPKG.JCLLONBMJCP;

        public static string GetPlayerName(this PlayerInfo playerInfo) => playerInfo.JCLLONBMJCP;

        /// <summary>
        /// Keeps only the text before the first newline, so "Sam\nSheriff" gives "Sam"; a name with
        /// no newline comes back whole.
        /// </summary>
        public static string GetPlayerNameWithoutRole(this PlayerControl playerControl) 
        {
            return playerControl.JCLEEAHKPKG.JCLLONBMJCP.Split('\n')[0];
        }
        
        public static string GetPlayerNameWithoutRole(this PlayerInfo playerInfo) 
        {
            return playerInfo.JCLLONBMJCP.Split('\n')[0];
        }

        public static void SetPlayerName(this PlayerControl playerControl, string value) => playerControl.JCLEEAHKPKG.JCLLONBMJCP = value;

        public static void SetPlayerName(this PlayerInfo playerInfo, string value) => playerInfo.JCLLONBMJCP = value;

        public static uint GetPetId(this PlayerControl playerControl) => playerControl.JCLEEAHKPKG.GKFOHNJHFOE;

        public static uint GetPetId(this PlayerInfo playerInfo) => playerInfo.GKFOHNJHFOE;

        public static void SetPetId(this PlayerControl playerControl, uint value) => playerControl.JCLEEAHKPKG.GKFOHNJHFOE = value;

        public static void SetPetId(this PlayerInfo playerInfo, uint value) => playerInfo.GKFOHNJHFOE = value;

        public static uint GetHatId(this PlayerControl playerControl) => playerControl.JCLEEAHKPKG.MFIOGLKPMGD;

        public static uint GetHatId(this PlayerInfo playerInfo) => playerInfo.MFIOGLKPMGD;

        public static void SetHatId(this PlayerControl playerControl, uint value) => playerControl.JCLEEAHKPKG.MFIOGLKPMGD = value;

        public static void SetHatId(this PlayerInfo playerInfo, uint value) => playerInfo.MFIOGLKPMGD = value;

        public static uint GetSkinId(this PlayerControl playerControl) => playerControl.JCLEEAHKPKG.LFDAHOFPIAM;

        public static uint GetSkinId(this PlayerInfo playerInfo) => playerInfo.LFDAHOFPIAM;

        public static void SetSkinId(this PlayerControl playerControl, uint value) => playerControl.JCLEEAHKPKG.LFDAHOFPIAM = value;

        public static void SetSkinId(this PlayerInfo playerInfo, uint value) => playerInfo.LFDAHOFPIAM = value;

        public static int GetColorId(this PlayerControl playerControl) => playerControl.JCLEEAHKPKG.JFHFMIKFHGG;

        public static int GetColorId(this PlayerInfo playerInfo) => playerInfo.JFHFMIKFHGG;

        public static void SetColorId(this PlayerControl playerControl, int value) => playerControl.JCLEEAHKPKG.JFHFMIKFHGG = value;

        public static void SetColorId(this PlayerInfo playerInfo, int value) => playerInfo.JFHFMIKFHGG = value;

        public static void SetDead(this PlayerControl playerControl, bool value) => playerControl.JCLEEAHKPKG.FGNJJFABIHJ = value;

        public static void SetDead(this PlayerInfo playerInfo, bool value) => playerInfo.FGNJJFABIHJ = value;

        public static bool IsDead(this PlayerControl playerControl) => playerControl.JCLEEAHKPKG.FGNJJFABIHJ;

        public static bool IsDead(this PlayerInfo playerInfo) => playerInfo.FGNJJFABIHJ;

        public static void SetImpostor(this PlayerControl playerControl, bool value) => playerControl.JCLEEAHKPKG.CIDDOFDJHJH = value;

        public static void SetImpostor(this PlayerInfo playerInfo, bool value) => playerInfo.CIDDOFDJHJH = value;

        public static bool IsImpostor(this PlayerControl playerControl) => playerControl.JCLEEAHKPKG.CIDDOFDJHJH;

        public static bool IsImpostor(this PlayerInfo playerInfo) => playerInfo.CIDDOFDJHJH;

        /// <summary>
        /// Compares player ids rather than references, and returns false when either this control
        /// or the local player is null.
        /// </summary>
        public static bool IsLocalPlayer(this PlayerControl playerControl) => playerControl != null && PlayerControl.LocalPlayer != null && playerControl.PlayerId == PlayerControl.LocalPlayer.PlayerId;

        public static bool IsLocalPlayer(this PlayerInfo playerInfo) => playerInfo.GetPlayerId() == PlayerControl.LocalPlayer.PlayerId;

        public static bool IsLocalPlayer(this byte playerId) => playerId == PlayerControl.LocalPlayer.PlayerId;

        /// <summary>
        /// Changes only the color of the visible label; the record is left untouched.
        /// </summary>
        public static void SetRoleNameColor(this PlayerControl playerControl, CustomRoles.RoleInfo roleInfo) => playerControl.nameText.Color = roleInfo.Color;

        /// <summary>
        /// Writes the name followed by a second line holding roleInfo.Name.
        /// </summary>
        public static void SetRoleName(this PlayerControl playerControl, CustomRoles.RoleInfo roleInfo) 
        {
            // Stripping any earlier role line first means a repeated call replaces the role rather
            // than stacking it: "Sam\nJester" with an info named Sheriff becomes "Sam\nSheriff",
            // not three lines.
            string nameWithoutRole = playerControl.GetPlayerName().Split('\n')[0];
            playerControl.SetPlayerName(nameWithoutRole + "\n" + roleInfo.Name);
            // The same text goes to nameText as well as the record, so the label and the stored
            // name stay in step.
            playerControl.nameText.Text = nameWithoutRole + "\n" + roleInfo.Name;
        }

        /// <summary>
        /// Applies a known info as is, skipping the Role lookup the other overload performs.
        /// </summary>
        public static void SetupName(this PlayerControl playerControl, CustomRoles.RoleInfo roleInfo) 
        {
            playerControl.SetRoleNameColor(roleInfo);
            playerControl.SetRoleName(roleInfo);
        }

        public static void SetupName(this PlayerControl playerControl, Role roleTitle) 
        {
            // Falls back to CustomRoles.CrewmateInfo when the title is neither Impostor nor a key of
            // Roles.
            CustomRoles.RoleInfo roleInfo = CustomRoles.CrewmateInfo;
            // Impostor is tested before the Roles dictionary, so it always maps to ImpostorInfo;
            // the ContainsKey check keeps the indexer from throwing for a title with no entry.
            if (roleTitle == Role.Impostor)
            {
                roleInfo = CustomRoles.ImpostorInfo;
            }
            else if (CustomRoles.Roles.ContainsKey(roleTitle))
            {
                roleInfo = CustomRoles.Roles[roleTitle].Info;
            }

            playerControl.SetRoleNameColor(roleInfo);
            playerControl.SetRoleName(roleInfo);
        }

        public static void ResetName(this PlayerControl playerControl) 
        {
            // Opaque white (every channel 1) replaces whatever role color SetRoleNameColor set.
            playerControl.nameText.Color = new Color(1f, 1f, 1f, 1f);
            // As in SetRoleName, only the first line survives, so "Sam\nSheriff" becomes "Sam" in
            // both the record and the label, and a name with no role line is written back
            // unchanged.
            string nameWithoutRole = playerControl.GetPlayerName().Split('\n')[0];
            playerControl.SetPlayerName(nameWithoutRole);
            playerControl.nameText.Text = nameWithoutRole;
        }
    }
}
