/*
 * Disposes of a dragged body at a vent. The button shows when DisposeBodyAbility is on. It is
 * usable only near a vent while BodyDragging.DraggedBodies holds a body for the local player, and
 * a click sends the dispose RPC and starts the cooldown.
 */
using TownOfImpostors.Workers;

using TownOfImpostors.Composer;
using TownOfImpostors.Common;
using TownOfImpostors.Queues;

namespace TownOfImpostors.Wrappers;

public class DisposeBodyButton : CustomButton
{
    public DisposeBodyButton(ButtonCategory category, HudManager hudManager, OptionReference cooldownReference, SpriteName spriteName, UnityEngine.Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
    {
    }

    public override void OnClickAction()
    {
        if (CanUse() && !IsCoolingDown())
        {
            RpcHandler.RpcDisposeBody(PlayerControl.LocalPlayer.PlayerId);
            StartCooldown();
        }
    }

    public override bool ButtonEnabled()
    {
        if (PlayerControl.LocalPlayer == null)
        {
            return false;
        }
        else if (CustomGameOptions.GetBoolFromReference(OptionReference.DisposeBodyAbility) == false)
        {
            // With DisposeBodyAbility off the button is hidden for every player.
            return false;
        }
        else return base.ButtonEnabled();
    }

    /// <summary>
    /// Checks run in order: local player, vent proximity, dictionary key, then Body. The key test
    /// comes before the indexer, and ?. turns a null entry into a failed check.
    /// </summary>
    public override bool CanUse()
    {
        if (PlayerControl.LocalPlayer == null)
        {
            return false;
        }
        else if (BodyDragging.IsNearVent(PlayerControl.LocalPlayer) == false)
        {
            return false;
        }
        else if (BodyDragging.DraggedBodies.ContainsKey(PlayerControl.LocalPlayer.PlayerId) == false)
        {
            return false;
        }
        else if (BodyDragging.DraggedBodies[PlayerControl.LocalPlayer.PlayerId]?.Body == null)
        {
            return false;
        }
        else return base.CanUse();
    }
}
