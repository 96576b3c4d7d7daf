using HarmonyLib;
using System;
using TownOfImpostors.Workers;
using TownOfImpostors.Wrappers;
using Random = System.Random;
using TownOfImpostors.Queues;
using TownOfImpostors.Common;

namespace TownOfImpostors.Composer;

/// <summary>
/// Button that removes the local player's decoy, the counterpart to DecoyButton.
/// </summary>
public class DestroyDecoyButton : CustomButton
{
    public DestroyDecoyButton(ButtonCategory category, HudManager hudManager, OptionReference cooldownReference, SpriteName spriteName, UnityEngine.Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
    {
    }

    public override void Setup()
    {
        base.Setup();
        onShow = () => StartCooldown();
        onCooldownEnd = () => RpcHandler.RpcDestroyDecoy(PlayerControl.LocalPlayer.PlayerId);
        // The timer text is shifted with +=, relative to where base.Setup left it on this button's
        // fresh copy of the kill button.
        killButtonManager.TimerText.transform.localPosition += new UnityEngine.Vector3(-0.15f, 0.1f, 0f);
        killButtonManager.TimerText.transform.localScale = new UnityEngine.Vector3(0.6f, 0.6f);

        showTimerText = true;
    }

    public override void OnClickAction()
    {
        if (CanUse())
        {
            RpcHandler.RpcDestroyDecoy(PlayerControl.LocalPlayer.PlayerId);
        }
    }

    public override bool ButtonEnabled()
    {
        // Same role rule as DecoyButton but inverted on DecoyManager.Decoys. This one shows only while
        // the player already has a key there.
        if ((PlayerControl.LocalPlayer != null && (PlayerExtensions.IsImpostor(PlayerControl.LocalPlayer) == false || CustomGameOptions.GetBoolFromReference(OptionReference.DecoyAbility))) && DecoyManager.Decoys.ContainsKey(PlayerControl.LocalPlayer.PlayerId))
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
