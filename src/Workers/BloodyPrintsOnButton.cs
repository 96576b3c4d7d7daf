/*
 * Turns on the Jester's bloody footprints. The button shows only while JesterBloodyFootprints is
 * on and JesterState.LeavingBloodyPrints is clear. A click sends
 * RpcHandler.RpcJesterBloodyPrintsOn for the local player.
 */
using HarmonyLib;
using TownOfImpostors.Composer;
using TownOfImpostors.Workers;
using TownOfImpostors.Common;
using Hazel;
using TownOfImpostors.Queues;

namespace TownOfImpostors.Workers;

public class BloodyPrintsOnButton : CustomButton
{
    public BloodyPrintsOnButton(ButtonCategory category, HudManager hudManager, OptionReference cooldownReference, SpriteName spriteName, UnityEngine.Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
    {
    }

    public override void Setup()
    {
        // Adds nothing beyond base.Setup.
        base.Setup();
    }

    public override void OnClickAction()
    {
        if (CanUse())
        {
            // No cooldown is started and no IsCoolingDown check is made, so only CanUse gates the
            // click.
            RpcHandler.RpcJesterBloodyPrintsOn(PlayerControl.LocalPlayer.PlayerId);
        }
    }

    public override bool ButtonEnabled()
    {
        // Needs JesterState.LeavingBloodyPrints clear. BloodyPrintsOffButton needs it set, so the on and
        // off buttons never show together.
        if (PlayerControl.LocalPlayer != null && CustomGameOptions.GetBoolFromReference(OptionReference.JesterBloodyFootprints) && JesterState.LeavingBloodyPrints == false)
        {
            return base.ButtonEnabled();
        }
        else return false;
    }

    public override bool CanUse()
    {
        if (PlayerControl.LocalPlayer == null)
        {
            return false;
        }
        else return base.CanUse();
    }
}
