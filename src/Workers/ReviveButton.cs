/*
 * Revives the nearest dead body through DoctorRevive.StartReviving when the local player is close
 * enough and the cooldown has finished. If the MedbayReviveOnly option is on, IsInMedbay also
 * requires a qualifying room from the HUD room tracker. In the Laboratory, the player must also be
 * near the med scanner.
 */
using UnityEngine;
using Hazel;
using TownOfImpostors.Common;
using TownOfImpostors.Queues;

namespace TownOfImpostors.Workers
{
    /// <summary>
    /// Revive button for the body held in DoctorRevive.ClosestBody.
    /// </summary>
    public class ReviveButton : CustomButton
    {
        public ReviveButton(ButtonCategory category, HudManager hudManager, OptionReference cooldownReference, SpriteName spriteName,
        Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset) { }
        /// <summary>
        /// Only used by IsInMedbay, for the Laboratory case.
        /// </summary>
        private float medScannerRange = 3.5f;

        public override void OnClickAction()
        {
            if (CanUse() && !IsCoolingDown())
            {
                // The distance check in CanUse measures ClosestBody, but the revive is started for
                // ClosestBodyOwner.
                DoctorRevive.StartReviving(DoctorRevive.ClosestBodyOwner);
            }
        }

        public override bool ButtonEnabled()
        {
            if (PlayerControl.LocalPlayer == null)
            {
                return false;
            }
            
            return base.ButtonEnabled();
        }

        public override bool CanUse()
        {
            if (PlayerControl.LocalPlayer == null)
            {
                return false;
            }
            else if (!IsInMedbay() && CustomGameOptions.GetBoolFromReference(OptionReference.MedbayReviveOnly))
            {
                return false;
            }
            else
            {
                // A missing body blocks use. The check compares local positions, so a body 0.8
                // units away fails the 0.75 limit.
                if (DoctorRevive.ClosestBody != null)
                {
                    float distBody = Vector2.Distance(DoctorRevive.ClosestBody.transform.localPosition, 
                    PlayerControl.LocalPlayer.transform.localPosition);
                    if (distBody > 0.75f)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

                return base.CanUse();
            }
        }

        public bool IsInMedbay()
        {
            MedScannerBehaviour medScanner = Object.FindObjectOfType<MedScannerBehaviour>();
            bool nearScanner = false;
            if (PlayerControl.LocalPlayer != null && medScanner != null)
            {
                nearScanner = Vector3.Distance(PlayerControl.LocalPlayer.GetTruePosition(), medScanner.transform.position) <= medScannerRange;
            }
            // Because && binds tighter than ||, nearScanner only matters for the Laboratory;
            // MedBay and Medical pass without it. If the room tracker or LastRoom is null, each
            // comparison is false.
            return (hudManager?.roomTracker?.LastRoom?.RoomId == LGBKLKNAINN.MedBay || hudManager?.roomTracker?.LastRoom?.RoomId == LGBKLKNAINN.Laboratory && nearScanner || hudManager?.roomTracker?.LastRoom?.RoomId == LGBKLKNAINN.Medical);
        }
    }
}
