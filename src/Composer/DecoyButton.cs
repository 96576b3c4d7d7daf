using HarmonyLib;
using System;
using TownOfImpostors.Workers;
using TownOfImpostors.Wrappers;
using Random = System.Random;
using TownOfImpostors.Queues;
using TownOfImpostors.Common;

namespace TownOfImpostors.Composer;

/// <summary>
/// Button that places a decoy for the local player.
/// </summary>
public class DecoyButton : CustomButton
{
    public DecoyButton(ButtonCategory category, HudManager hudManager, OptionReference cooldownReference, SpriteName spriteName, UnityEngine.Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
    {
    }

    public override void Setup()
    {
        base.Setup();

        onShow = OnShown;

        // Runs when the base invokes onShow. A set meetingActive skips
        // exactly one cooldown restart and is then cleared.
        void OnShown()
        {
            if (meetingActive)
            {
                meetingActive = false;
            }
            else
            {
                StartCooldown();
            }
        }
    }

    public override void OnClickAction()
    {
        // A true result from IsCoolingDown() blocks the click even when CanUse() passes.
        if (CanUse() && !IsCoolingDown())
        {
            RpcHandler.RpcCreateDecoy(PlayerControl.LocalPlayer);
            StartCooldown();
        }
    }

    public override bool ButtonEnabled()
    {
        // Non-impostors always qualify, impostors only with DecoyAbility on. Hidden once the
        // player has a key in DecoyManager.Decoys, which is when DestroyDecoyButton shows instead.
        if ((PlayerControl.LocalPlayer != null && (PlayerExtensions.IsImpostor(PlayerControl.LocalPlayer) == false || CustomGameOptions.GetBoolFromReference(OptionReference.DecoyAbility))) && DecoyManager.Decoys.ContainsKey(PlayerControl.LocalPlayer.PlayerId) == false)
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
        else if (PlayerControl.LocalPlayer.inVent || BodyDragging.LocalPlayerInVent)
        {
            return false;
        }
        else return base.CanUse();
    }
}
