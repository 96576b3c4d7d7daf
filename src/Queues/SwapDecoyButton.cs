/*
 * Swaps the local player with their decoy. ButtonEnabled applies the role and option rules. CanUse
 * requires an existing decoy and the player being out of a vent. OnClickAction drops any dragged
 * body, then sends the swap RPC and starts the cooldown.
 */
using HarmonyLib;
using TownOfImpostors.Composer;
using TownOfImpostors.Workers;
using TownOfImpostors.Common;
using TownOfImpostors.Wrappers;
using System;
using Hazel;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TownOfImpostors.Queues;

public class SwapDecoyButton : CustomButton
{
    public SwapDecoyButton(ButtonCategory category, HudManager hudManager, OptionReference cooldownReference, SpriteName spriteName, UnityEngine.Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
    {
    }

    public override void OnClickAction()
    {
        if (CanUse() && !IsCoolingDown())
        {
            // The key is checked before indexing; an entry whose Body is null sends no drop.
            if (BodyDragging.DraggedBodies.ContainsKey(PlayerControl.LocalPlayer.PlayerId))
            {
                if (BodyDragging.DraggedBodies[PlayerControl.LocalPlayer.PlayerId].Body != null)
                {
                    // The drop RPC goes out before the swap RPC.
                    RpcHandler.RpcDropBody(PlayerControl.LocalPlayer.PlayerId);
                }
            }
            RpcHandler.RpcSwapDecoy(PlayerControl.LocalPlayer.PlayerId);
            StartCooldown();
        }
    }

    public override bool ButtonEnabled()
    {
        // Cases: a non-impostor who is not a Trickster always passes. An impostor needs both
        // DecoySwapAbility and DecoyAbility on. A Trickster also needs TricksterSwapAbility on.
        if (PlayerControl.LocalPlayer != null && (PlayerExtensions.IsImpostor(PlayerControl.LocalPlayer) == false || CustomGameOptions.GetBoolFromReference(OptionReference.DecoySwapAbility)) && ((CustomRoles.IsTrickster(PlayerControl.LocalPlayer.PlayerId) == false || CustomGameOptions.GetBoolFromReference(OptionReference.TricksterSwapAbility))) && !(PlayerExtensions.IsImpostor(PlayerControl.LocalPlayer) == true && CustomGameOptions.GetBoolFromReference(OptionReference.DecoyAbility) == false))
        {
            return base.ButtonEnabled();
        }
        else return false;
    }

    public override bool CanUse()
    {
        // The player needs a key in DecoyManager.Decoys, the same key that hides the decoy button and
        // shows the destroy-decoy button.
        if (PlayerControl.LocalPlayer == null || DecoyManager.Decoys.ContainsKey(PlayerControl.LocalPlayer.PlayerId) == false)
        {
            return false;
        }
        else if (PlayerControl.LocalPlayer.inVent || BodyDragging.LocalPlayerInVent)
        {
            // Both the game's inVent flag and BodyDragging.LocalPlayerInVent block the swap.
            return false;
        }
        else return base.CanUse();
    }
}
