/*
 * Drives the douse button. CanUse decides whether ArsonistState.ClosestTarget can be doused and
 * also refreshes FuelText with ArsonistState.DousesLeft when ArsonistMustRefuel is on.
 * OnClickAction passes the target to ArsonistState.StartDousing and starts no cooldown here. Every
 * check reads ArsonistState, which holds the target, the dousing flag and the remaining douses.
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

public class DouseButton : CustomButton
{
    /// <summary>
    /// Created in Setup; CanUse checks it for null before writing to it.
    /// </summary>
    public TextRenderer FuelText = null;

    public DouseButton(ButtonCategory category, HudManager hudManager, OptionReference cooldownReference, SpriteName spriteName, UnityEngine.Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
    {
    }

    public override void Setup()
    {
        base.Setup();
        // Cloned from the timer text and parented to this button's kill button transform, so it
        // moves with the button.
        FuelText = Object.Instantiate(killButtonManager.TimerText, this.killButtonManager.transform);
        FuelText.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        FuelText.transform.position += new Vector3(-0.3f, 0.15f, 0f);
        FuelText.Color = new Color(1f, 0.2f, 0f, 1f);
        FuelText.Text = "";
    }

    public override void OnClickAction()
    {
        if (CanUse() && !IsCoolingDown())
        {
            // Checked again here although CanUse already required ArsonistState.ClosestTarget.
            if (ArsonistState.ClosestTarget != null)
            {
                // This only begins the douse; while ArsonistState.IsDousing is set, CanUse blocks
                // another click.
                ArsonistState.StartDousing(ArsonistState.ClosestTarget);
            }
        }
    }

    public override bool ButtonEnabled()
    {
        // Visible whenever a local player exists; whether it can fire is left to CanUse.
        if (PlayerControl.LocalPlayer == null)
        {
            return false;
        }
        else return base.ButtonEnabled();
    }

    public override bool CanUse()
    {
        // CanUse also refreshes the counter text. With refuelling required it shows ArsonistState.DousesLeft,
        // otherwise it is cleared.
        if (CustomGameOptions.GetBoolFromReference(OptionReference.ArsonistMustRefuel) && FuelText != null)
        {
            FuelText.Text = ArsonistState.DousesLeft.ToString();
        }
        else
        {
            if (FuelText != null)
            {
                FuelText.Text = "";
            }
        }
        // Blocked while ArsonistState.IsDousing is set, or when refuelling is required and ArsonistState.DousesLeft
        // is zero or less.
        if (PlayerControl.LocalPlayer == null || ArsonistState.IsDousing || (CustomGameOptions.GetBoolFromReference(OptionReference.ArsonistMustRefuel) && !(ArsonistState.DousesLeft > 0)))
        {
            return false;
        }
        else
        {
            if (ArsonistState.ClosestTarget != null)
            {
                // Distance compares the localPosition of both transforms in 2D. Example: a target
                // 0.8 away passes, while one 1.2 away fails the check below.
                float distance = Vector2.Distance(ArsonistState.ClosestTarget.transform.localPosition, PlayerControl.LocalPlayer.transform.localPosition);
                if (distance > 1f)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            // base.CanUse is reached only with a target within 1 unit.
            return base.CanUse();
        }
    }
}
