using HarmonyLib;
using TownOfImpostors.Composer;
using TownOfImpostors.Workers;
using TownOfImpostors.Common;
using Hazel;
using TownOfImpostors.Queues;

namespace TownOfImpostors.Queues;

/// <summary>
/// Button that turns the local player's bloody footprints off.
/// </summary>
public class BloodyPrintsOffButton : CustomButton
{
    public BloodyPrintsOffButton(ButtonCategory category, HudManager hudManager, OptionReference cooldownReference, SpriteName spriteName, UnityEngine.Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
    {
    }

    public override void Setup()
    {
        base.Setup();
    }

    public override void OnClickAction()
    {
        if (CanUse())
        {
            RpcHandler.RpcJesterBloodyPrintsOff(PlayerControl.LocalPlayer.PlayerId);
        }
    }

    public override bool ButtonEnabled()
    {
        // Shown only while the footprint option is on and JesterState.LeavingBloodyPrints is
        // set. The on-button needs that flag clear, so only one of the pair shows at a time.
        if ((PlayerControl.LocalPlayer != null && CustomGameOptions.GetBoolFromReference(OptionReference.JesterBloodyFootprints)) && JesterState.LeavingBloodyPrints)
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
