using TownOfImpostors.Common;
using TownOfImpostors.Composer;
using TownOfImpostors.Queues;
using TownOfImpostors.Workers;
using UnityEngine;

namespace TownOfImpostors.Wrappers
{
    /// <summary>
    /// Button that drops the body the local player is carrying. It only shows while the local
    /// player has an entry whose Body is non-null.
    /// </summary>
    public class DropBodyButton : CustomButton
    {
        public DropBodyButton(ButtonCategory category, HudManager hudManager, OptionReference cooldownReference, SpriteName spriteName, Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
        {
        }

        public override void OnClickAction()
        {
            // The drop RPC is sent only when CanUse holds and IsCoolingDown is false. Both are
            // checked again at click time.
            if (CanUse() && !IsCoolingDown())
            {
                RpcHandler.RpcDropBody(PlayerControl.LocalPlayer.PlayerId);
            }
        }

        public override bool ButtonEnabled()
        {
            // Each category is gated by its own option. A category not listed here passes this
            // check.
            if (PlayerControl.LocalPlayer == null || category == ButtonCategory.Impostor && !CustomGameOptions.GetBoolFromReference(OptionReference.DragAndDropAbility)
                || category == ButtonCategory.Doctor && !CustomGameOptions.GetBoolFromReference(OptionReference.DoctorDragAndDrop)
                || category == ButtonCategory.Jester && !CustomGameOptions.GetBoolFromReference(OptionReference.JesterBodyDrag)) return false;
            if (BodyDragging.DraggedBodies.ContainsKey(PlayerControl.LocalPlayer?.PlayerId ?? default))
            {
                if (BodyDragging.DraggedBodies.TryGetValue(PlayerControl.LocalPlayer?.PlayerId ?? default, out BodyDragging.DragInfo dragInfo))
                {
                    if (dragInfo.Body == null)
                    {
                        return false;
                    }
                }
            }
            else
            {
                // With no entry for the local player, the button stays hidden.
                return false;
            }
            return base.ButtonEnabled();
        }

        public override bool CanUse()
        {
            if (PlayerControl.LocalPlayer == null) return false;
            if (!BodyDragging.DraggedBodies.ContainsKey(PlayerControl.LocalPlayer?.PlayerId ?? default))
            {
                return false;
            }
            // Dropping is blocked while the local player is in a vent or while
            // BodyDragging.LocalPlayerInVent is set.
            if (PlayerControl.LocalPlayer.inVent || BodyDragging.LocalPlayerInVent)
            {
                return false;
            }
            if (BodyDragging.DraggedBodies[PlayerControl.LocalPlayer.PlayerId]?.Body == null)
            {
                return false;
            }
            return base.CanUse();
        }
    }
}
