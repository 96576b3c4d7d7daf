/*
 * Tracks the two players holding the Lovers modifier and decides when they win. SetLovers clears
 * the stored state, then fills Lover1, Lover2 and their info objects from the modifier's player id
 * list. CheckLoverWin reads those fields to raise or clear LoversWin, and SetupLoverWin clears the
 * impostor flag on the living players and on both lovers. The two icon methods attach a small
 * sprite to a player's name text or to a meeting vote area, while the three reset methods each
 * clear a different part of the shared static state.
 */
using UnityEngine;
using TownOfImpostors.Common;
using TownOfImpostors.Queues;
using TownOfImpostors.Workers;
using TownOfImpostors.Wrappers;
using Hazel;
using static GameData;
using HarmonyLib;

namespace TownOfImpostors.Composer
{
    public static class LoversManager
    {
        /// <summary>
        /// Raised only by CheckLoverWin; cleared by CheckLoverWin and GameStartReset, but not by
        /// GameEndReset or ResetAllInformation.
        /// </summary>
        public static bool LoversWin = false;
        /// <summary>
        /// Set by SetLovers from the first and second ids in the Lovers modifier list, and null
        /// when no player has that id.
        /// </summary>
        public static PlayerControl Lover1 = null;
        public static PlayerControl Lover2 = null;
        /// <summary>
        /// Captured together with the players in SetLovers; GameEndReset leaves these two in place,
        /// and only ResetAllInformation clears them.
        /// </summary>
        public static GameData.OFKOJOKOOAK Lover1Info = null;
        public static GameData.OFKOJOKOOAK Lover2Info = null;
        /// <summary>
        /// Sets LoversWin once both lovers are alive, the lovers modifier is on, no living
        /// arsonist keeps the game going, and three or fewer players remain alive. With any lover
        /// dead or unset, the flag is cleared.
        /// </summary>
        public static void CheckLoverWin()
        {
            if (CustomGameOptions.GetBoolFromReference(OptionReference.LoversModifier) && Lover1 != null && !PlayerExtensions.IsDead(Lover1) && Lover2 != null && !PlayerExtensions.IsDead(Lover2))
            {
                int aliveCount = 0;
                for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                {
                    if (!PlayerExtensions.IsDead(PlayerControl.AllPlayerControls[i]))
                    {
                        aliveCount++;
                        if (CustomGameOptions.GetBoolFromReference(OptionReference.GameContinuesWithArsonist) && CustomRoles.IsArsonist(PlayerControl.AllPlayerControls[i].PlayerId))
                        {
                            // A living arsonist under that option ends the check early and leaves
                            // LoversWin at its previous value.
                            return;
                        }
                    }
                }
                // Example: with both lovers and one other player alive, aliveCount is 3 and the
                // flag is set; a fourth living player leaves the flag unchanged rather than
                // clearing it.
                if (aliveCount <= 3)
                {
                    PluginLog.Log.LogMessage("Lovers Win Detected");
                    LoversWin = true;
                }
            }
            else
            {
                LoversWin = false;
            }
        }
        /// <summary>
        /// The loop skips dead players, so the two calls after it also cover a lover who has died.
        /// </summary>
        public static void SetupLoverWin()
        {
            for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
            {
                if (!PlayerExtensions.IsDead(PlayerControl.AllPlayerControls[i]))
                {
                    PlayerExtensions.SetImpostor(PlayerControl.AllPlayerControls[i], false);
                }
            }
            PlayerExtensions.SetImpostor(Lover1, false);
            PlayerExtensions.SetImpostor(Lover2, false);
        }
        /// <summary>
        /// Parents the icon to the first TextRenderer under the player so it moves with the name,
        /// offset to the lower right of that text.
        /// </summary>
        public static void CreateLoverIcon(PlayerControl refPlayer)
        {
            GameObject nameTextObject = refPlayer.transform.GetComponentInChildren<TextRenderer>().gameObject;
            GameObject gameObject = new GameObject("LoverIcon");
            gameObject.transform.SetParent(nameTextObject.transform, false);
            SpriteRenderer spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = CustomSprites.Sprites[Queues.SpriteName.light_brown];
            gameObject.transform.localPosition = new Vector3(0.5f, -0.45f, 0f);
        }
        public static void CreateLoverIconInVoteArea(PlayerVoteArea voteArea)
        {
            GameObject gameObject = new GameObject("LoverIcon");
            gameObject.transform.SetParent(voteArea.transform, false);
            SpriteRenderer spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = CustomSprites.Sprites[Queues.SpriteName.light_brown];
            gameObject.transform.localPosition = new Vector3(2.9f, -0.1f, -0.1f);
            // Layer 5 is Unity's built-in UI layer, so the icon draws with the meeting UI.
            gameObject.layer = 5;
        }
        public static void SetLovers()
        {
            // Clearing first means a game without lovers leaves all four fields null.
            ResetAllInformation();
            if (CustomRoles.LoversExist())
            {
                // Expects the modifier list to hold at least two ids whenever LoversExist reports
                // true.
                Lover1 = Utils.GetPlayerById(CustomRoles.Modifiers[ModifierType.Lovers].PlayerIds[0]);
                Lover2 = Utils.GetPlayerById(CustomRoles.Modifiers[ModifierType.Lovers].PlayerIds[1]);
                Lover1Info = Lover1 is null ? null : PlayerExtensions.GetPlayerInfo(Lover1);
                Lover2Info = Lover2 is null ? null : PlayerExtensions.GetPlayerInfo(Lover2);
            }
        }
        public static void GameStartReset()
        {
            LoversWin = false;
        }
        public static void GameEndReset()
        {
            Lover1 = null;
            Lover2 = null;
        }
        public static void ResetAllInformation()
        {
            Lover1 = null;
            Lover2 = null;
            Lover1Info = null;
            Lover2Info = null;
        }
    }
}
