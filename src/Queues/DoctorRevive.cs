/*
 * Runs the Doctor's timed revive for the local player. Setup builds a two-sprite progress bar
 * above the local player and hides it. RevivePluginUpdate, run each frame, tracks the closest body
 * for a Doctor and counts the revive down. StartReviving begins a revive on the body found last,
 * and StopReviving ends it and hides the bar. When the timer runs out, the revive is sent as an
 * RPC and the revive button's cooldown starts; Reset drops all references, so Setup has to run
 * again before the next revive.
 */
using UnityEngine;
using TownOfImpostors.Common;
using TownOfImpostors.Composer;
using TownOfImpostors.Workers;
using TownOfImpostors.Wrappers;

namespace TownOfImpostors.Queues
{
    public static class DoctorRevive
    {
        public static DeadBody ClosestBody;
        public static PlayerControl ClosestBodyOwner;

        public static bool IsReviving = false;
        public static DeadBody RevivingBody;
        public static PlayerControl RevivingPlayer;
        public static float ReviveTimer = 0;

        public static SpriteRenderer ProgressBarBack;
        public static SpriteRenderer ProgressBar;

        public static void Setup()
        {
            ProgressBarBack = new GameObject("ProgressBarBack").AddComponent<SpriteRenderer>();

            // SetParent with false keeps the local values, so the bar moves with the player. The
            // position offset is added after parenting.
            ProgressBarBack.transform.SetParent(PlayerControl.LocalPlayer.transform, false);

            ProgressBarBack.sprite = CustomSprites.Sprites[SpriteName._TestThread];

            ProgressBarBack.transform.position += new Vector3(0f, 0.8f, 0f);

            ProgressBarBack.gameObject.layer = 5;


            // The back sits at sorting order 0 and the fill at 1, so the fill draws over the back.
            ProgressBarBack.sortingOrder = 0;

            ProgressBar = new GameObject("ProgressBar").AddComponent<SpriteRenderer>();

            ProgressBar.transform.SetParent(PlayerControl.LocalPlayer.transform, false);

            ProgressBar.sprite = CustomSprites.Sprites[SpriteName._WriterThread];

            ProgressBar.transform.position += new Vector3(-0.297f, 0.8f, 0f);

            // The fill takes the Doctor's colour, so the roles must be loaded before Setup runs.
            ProgressBar.color = CustomRoles.Roles[Role.Doctor].Info.Color;

            ProgressBar.gameObject.layer = 5;


            ProgressBar.sortingOrder = 1;

            ProgressBarBack.gameObject.SetActive(false);
            ProgressBar.gameObject.SetActive(false);
        }

        public static void RevivePluginUpdate()
        {
            if (PlayerExtensions.PlayerDataNotNull(PlayerControl.LocalPlayer))
            {
                if (CustomRoles.IsDoctor(PlayerControl.LocalPlayer.PlayerId))
                {
                    // Only the doctor refreshes the closest body. ClosestBodyOwner keeps its old
                    // value when no body is near.
                    ClosestBody = Utils.GetClosestDeadBody(PlayerControl.LocalPlayer, true);

                    if (ClosestBody != null)
                    {
                        ClosestBodyOwner = Utils.GetPlayerById(ClosestBody.ParentId);
                    }
                }


                // The revive continues only while the body object exists and is active and the
                // local player is alive. Every other frame, including each frame with no revive
                // running, falls through to StopReviving.
                if (IsReviving && RevivingPlayer != null && RevivingBody != null && RevivingBody.gameObject != null && RevivingBody.gameObject.activeSelf && !PlayerExtensions.IsDead(PlayerControl.LocalPlayer))
                {
                    ReviveTimer -= Time.deltaTime;

                    // The fill grows as the timer falls. With a revive time of 10 and 4 seconds
                    // left, the x scale is 1 - 4/10 = 0.6.
                    DoctorRevive.ProgressBar.transform.localScale = new Vector3(1 - (DoctorRevive.ReviveTimer / TownOfImpostors.Workers.CustomGameOptions.GetValueFromReference(OptionReference.DoctorReviveTime)), 1, 1);

                    // A target who is no longer dead, or a Doctor more than 1 unit from the body,
                    // ends the revive early.
                    if (!PlayerExtensions.IsDead(RevivingPlayer) || Utils.GetDistBetweenBodyAndPlayer(RevivingBody, PlayerControl.LocalPlayer) > 1)
                    {
                        StopReviving();
                    }
                    else if (DoctorRevive.ReviveTimer <= 0)
                    {
                        // The RPC is sent for RevivingPlayer, the player chosen when the
                        // revive started.
                        TownOfImpostors.Composer.RpcHandler.RpcRevivePlayer(RevivingPlayer.PlayerId, PlayerControl.LocalPlayer.PlayerId);
                        CustomButtonManager.ReviveButton?.StartCooldown();
                        StopReviving();
                    }
                }
                else
                {
                    StopReviving();
                }
            }
        }

        /// <summary>
        /// Takes its body from ClosestBody, so RevivePluginUpdate must have set it first. A body
        /// the doctor is dragging is dropped before the revive starts.
        /// </summary>
        public static void StartReviving(PlayerControl targetPlayer)
        {
            if (targetPlayer != null)
            {
                // ProgressBar is used here without a null check, so Setup must have run first.
                ProgressBar.transform.localScale = new Vector3(0f, 1, 1);

                ProgressBarBack?.gameObject?.SetActive(true);

                ProgressBar?.gameObject?.SetActive(true);

                if (BodyDragging.DraggedBodies.ContainsKey(PlayerControl.LocalPlayer.PlayerId))
                {
                    if (BodyDragging.DraggedBodies[PlayerControl.LocalPlayer.PlayerId].Body != null)
                    {
                        RpcHandler.RpcDropBody(PlayerControl.LocalPlayer.PlayerId);
                    }
                }

                DoctorRevive.IsReviving = true;

                RevivingPlayer = targetPlayer;
                RevivingBody = ClosestBody;

                DoctorRevive.ReviveTimer = TownOfImpostors.Workers.CustomGameOptions.GetValueFromReference(OptionReference.DoctorReviveTime);
            }
        }

        /// <summary>
        /// The cooldown starts only when a revive was running and the failed-revive option is on.
        /// With nothing running, the call just clears the fields and hides the bar.
        /// </summary>
        public static void StopReviving()
        {
            if (IsReviving)
            {
                if (TownOfImpostors.Workers.CustomGameOptions.GetBoolFromReference(OptionReference.CooldownOnFailedRevive))
                {
                    CustomButtonManager.ReviveButton?.StartCooldown();
                }
            }
            DoctorRevive.IsReviving = false;
            RevivingPlayer = null;
            RevivingBody = null;
            ProgressBarBack?.gameObject?.SetActive(false);
            ProgressBar?.gameObject?.SetActive(false);
        }

        public static void Reset()
        {
            ClosestBody = null;
            ClosestBodyOwner = null;
            ReviveTimer = 0;
            IsReviving = false;

            RevivingPlayer = null;
            RevivingBody = null;

            // Only the references are cleared here; the bar objects themselves are not destroyed.
            ProgressBarBack = null;
            ProgressBar = null;
        }
    }
}
