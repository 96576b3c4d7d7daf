/*
 * Lets Impostor, Doctor and Jester buttons each start a body drag, each gated by its own game
 * option. ButtonEnabled decides visibility from that option and from the local player's
 * DraggedBodies entry. CanUse requires the player to be out of a vent, not reviving when in the
 * Doctor category, and within 0.75 units of ClosestDeadBody. OnClickAction rechecks CanUse and the
 * cooldown before sending RpcDragBody with the body's ParentId.
 */
using TownOfImpostors.Common;
using TownOfImpostors.Composer;
using TownOfImpostors.Queues;
using TownOfImpostors.Workers;
using UnityEngine;

namespace TownOfImpostors.Wrappers
{
    /// <summary>
    /// Button that starts dragging the body in BodyDragging.ClosestDeadBody. It hides while
    /// the local player already holds one.
    /// </summary>
    public class DragBodyButton : CustomButton
    {
        public DragBodyButton(ButtonCategory category, HudManager hudManager, OptionReference cooldownReference, SpriteName spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
        {
        }

        public override void OnClickAction()
        {
            if (CanUse() && !IsCoolingDown())
            {
                // ClosestDeadBody is non-null at this point, because CanUse returns false when it
                // is null.
                RpcHandler.RpcDragBody(PlayerControl.LocalPlayer.PlayerId, BodyDragging.ClosestDeadBody.ParentId);
            }
        }

        public override bool ButtonEnabled()
        {
            // && binds tighter than ||, so each category is disabled only by its own option, and
            // other categories pass on to the later checks.
            if (PlayerControl.LocalPlayer == null || category == ButtonCategory.Impostor && !CustomGameOptions.GetBoolFromReference(OptionReference.DragAndDropAbility)
                || category == ButtonCategory.Doctor && !CustomGameOptions.GetBoolFromReference(OptionReference.DoctorDragAndDrop)
                || category == ButtonCategory.Jester && !CustomGameOptions.GetBoolFromReference(OptionReference.JesterBodyDrag)) return false;
            // Unlike the drop button, a missing entry does not hide this button. Only a non-null
            // Body does.
            if (BodyDragging.DraggedBodies.ContainsKey(PlayerControl.LocalPlayer?.PlayerId ?? default))
            {
                if (BodyDragging.DraggedBodies.TryGetValue(PlayerControl.LocalPlayer?.PlayerId ?? default, out BodyDragging.DragInfo dragInfo))
                {
                    if (dragInfo.Body != null)
                    {
                        return false;
                    }
                }
            }
            return base.ButtonEnabled();
        }

        public override bool CanUse()
        {
            if (PlayerControl.LocalPlayer == null) return false;
            if (PlayerControl.LocalPlayer.inVent || BodyDragging.LocalPlayerInVent)
            {
                return false;
            }
            // For the Doctor category, DoctorRevive.IsReviving blocks
            // dragging.
            if (category == ButtonCategory.Doctor && DoctorRevive.IsReviving)
            {
                return false;
            }
            if (BodyDragging.ClosestDeadBody != null)
            {
                // The distance is measured between local positions. A body 0.6 units away can be
                // dragged, while one 0.8 away cannot.
                var distance = Vector2.Distance(BodyDragging.ClosestDeadBody.transform.localPosition, PlayerControl.LocalPlayer.transform.localPosition);
                if (distance > 0.75f)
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
}
