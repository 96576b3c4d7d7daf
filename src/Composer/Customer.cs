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
    public static class Customer
    {
        public static bool _Authentication = false;
        public static PlayerControl _Candidate = null;
        public static PlayerControl item = null;
        public static GameData.OFKOJOKOOAK reponse = null;
        public static GameData.OFKOJOKOOAK _Iterator = null;
        /// <summary>
        /// Sets _Authentication once both lovers are alive, the lovers modifier is on, no living
        /// arsonist keeps the game going, and three or fewer players remain alive. With any lover
        /// dead or unset, the flag is cleared.
        /// </summary>
        public static void CheckLoverWin()
        {
            if (EventPredicateWorker.GetBoolFromReference(LcidList.LoversModifier) && _Candidate != null && !PlayerExtensions.IsDead(_Candidate) && item != null && !PlayerExtensions.IsDead(item))
            {
                int count = 0;
                for (int i = 0; i < PlayerControl.AllPlayerControls.Count; i++)
                {
                    if (!PlayerExtensions.IsDead(PlayerControl.AllPlayerControls[i]))
                    {
                        count++;
                        if (EventPredicateWorker.GetBoolFromReference(LcidList.GameContinuesWithArsonist) && ValTaskComp.IsArsonist(PlayerControl.AllPlayerControls[i].PlayerId))
                        {
                            // A living arsonist under that option ends the check early and leaves
                            // _Authentication at its previous value.
                            return;
                        }
                    }
                }
                // The count includes both lovers, so a value of 3 means at most one other player
                // is alive.
                if (count <= 3)
                {
                    ProccesorPredicate.m_ListenerPredicate.LogMessage("Lovers Win Detected");
                    _Authentication = true;
                }
            }
            else
            {
                _Authentication = false;
            }
        }
        /// <summary>
        /// Clears the impostor flag on every living player. The two lovers are then cleared
        /// explicitly, which also covers a lover who is dead.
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
            PlayerExtensions.SetImpostor(_Candidate, false);
            PlayerExtensions.SetImpostor(item, false);
        }
        public static void CreateLoverIcon(PlayerControl refPlayer)
        {
            GameObject first = refPlayer.transform.GetComponentInChildren<TextRenderer>().gameObject;
            GameObject gameObject = new GameObject("LoverIcon");
            // Parented to the name text with worldPositionStays false, so the offset below is
            // relative to the name.
            gameObject.transform.SetParent(first.transform, false);
            SpriteRenderer spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = Visitor.state[Queues.Thread.light_brown];
            gameObject.transform.localPosition = new Vector3(0.5f, -0.45f, 0f);
        }
        public static void CreateLoverIconInVoteArea(PlayerVoteArea voteArea)
        {
            GameObject gameObject = new GameObject("LoverIcon");
            gameObject.transform.SetParent(voteArea.transform, false);
            SpriteRenderer spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
            spriteRenderer.sprite = Visitor.state[Queues.Thread.light_brown];
            gameObject.transform.localPosition = new Vector3(2.9f, -0.1f, -0.1f);
            // Layer 5 is Unity's built-in UI layer, so the icon renders with the meeting UI.
            gameObject.layer = 5;
        }
        public static void SetLovers()
        {
            // Stale lovers from an earlier game are dropped before lookup, and they stay null when
            // no lovers exist.
            ResetAllInformation();
            if (ValTaskComp.LoversExist())
            {
                // Assumes the lovers entry holds at least two player ids. Either lookup may return
                // null, and the info fields below allow for that.
                _Candidate = IssuerTask.GetPlayerById(ValTaskComp._Printer[AdviseFlags.Lovers].m_StateTask[0]);
                item = IssuerTask.GetPlayerById(ValTaskComp._Printer[AdviseFlags.Lovers].m_StateTask[1]);
                reponse = _Candidate is null ? null : PlayerExtensions.GetPlayerInfo(_Candidate);
                _Iterator = item is null ? null : PlayerExtensions.GetPlayerInfo(item);
            }
        }
        public static void GameStartReset()
        {
            _Authentication = false;
        }
        public static void GameEndReset()
        {
            _Candidate = null;
            item = null;
        }
        public static void ResetAllInformation()
        {
            _Candidate = null;
            item = null;
            reponse = null;
            _Iterator = null;
        }
    }
}
