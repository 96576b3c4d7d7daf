/*
 * Fires the ignite once every target is doused. CanUse requires a local player and
 * ArsonistState.AllDoused, and OnClickAction then sends RpcHandler.RpcIgnite.
 */
using HarmonyLib;
using TownOfImpostors.Composer;
using TownOfImpostors.Workers;
using TownOfImpostors.Common;
using System;
using Hazel;
using UnhollowerBaseLib;
using TownOfImpostors.Wrappers;
using UnityEngine;
using System.Security.Cryptography;
using Object = UnityEngine.Object;

namespace TownOfImpostors.Queues;

public class IgniteButton : CustomButton
{
    public IgniteButton(ButtonCategory category, HudManager hudManager, OptionReference cooldownReference, SpriteName spriteName, UnityEngine.Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
    {
    }

    public override void OnClickAction()
    {
        // IsCoolingDown() returning true suppresses the ignite.
        if (CanUse() && !IsCoolingDown())
        {
            // No StartCooldown follows the RPC, so this button never restarts its own cooldown
            // here.
            RpcHandler.RpcIgnite();
        }
    }

    public override bool ButtonEnabled()
    {
        // Visible whenever a local player exists. Whether it can fire depends on ArsonistState.AllDoused.
        if (PlayerControl.LocalPlayer == null)
        {
            // Returning false hides the button before base.ButtonEnabled is consulted.
            return false;
        }
        else return base.ButtonEnabled();
    }

    public override bool CanUse()
    {
        // Unusable until ArsonistState.AllDoused is set.
        if (PlayerControl.LocalPlayer == null || ArsonistState.AllDoused == false)
        {
            return false;
        }
        else return base.CanUse();
    }
}
