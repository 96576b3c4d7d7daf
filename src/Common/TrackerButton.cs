/*
 * Drives a charge-based button that drops one tracker per charge. ButtonEnabled shows the count in
 * chargeText and calls GainCharge whenever charges are below the OperativeTrackerCharges cap and
 * timer is at or below zero. GainCharge then adds a charge and restarts the cooldown, or stops at
 * the cap. OnClickAction spends one charge, gated by CanUse requiring charges above zero. Setup
 * must run before ButtonEnabled, which uses chargeText first.
 */
using System;
using TownOfImpostors.Queues;
using TownOfImpostors.Workers;
using UnityEngine;

namespace TownOfImpostors.Common;

public class TrackerButton : CustomButton
{
    /// <summary>
    /// Counter label cloned from the timer text in Setup; null until then.
    /// </summary>
    public TextRenderer chargeText = null;
    public int charges = 0;
    /// <summary>
    /// Set on reaching the cap and cleared only inside GainCharge.
    /// </summary>
    public bool maxChargesReached = false;

    public TrackerButton(ButtonCategory category, HudManager hudManager, OptionReference cooldownReference, SpriteName spriteName, UnityEngine.Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
    {
    }

    public override void Setup()
    {
        base.Setup();
        chargeText = UnityEngine.Object.Instantiate(killButtonManager.TimerText, this.killButtonManager.transform);
        chargeText.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        chargeText.transform.position += new Vector3(-0.4f, 0.15f, 0f);
        chargeText.Color = new Color(0.13333334f, 0.45882353f, 0.54509807f, 1f);
        chargeText.Text = "";
    }

    /// <summary>
    /// Called only below the maximum. Reaching the maximum sets maxChargesReached instead of restarting the
    /// cooldown. The next call after a charge is spent then restarts the cooldown without adding
    /// one.
    /// </summary>
    private void GainCharge()
    {
        // Example with a cap of 2: 0 becomes 1 and the cooldown restarts; next 1 becomes 2 and the
        // flag is set. After a click leaves 1, the next call only restarts the cooldown, and 2
        // returns once timer is back at or below zero.
        if (charges < CustomGameOptions.GetValueFromReference(OptionReference.OperativeTrackerCharges))
        {
            if (maxChargesReached == true)
                {
                    StartCooldown();
                    maxChargesReached = false;
                }
                else
                {
                charges++;
                if (charges == CustomGameOptions.GetValueFromReference(OptionReference.OperativeTrackerCharges))
                {
                    maxChargesReached = true;
                }
                else
                {
                    StartCooldown();
                }
                }
        }
    }

    public override void OnClickAction()
    {
        if (CanUse())
        {
            OperativeGadgets.DropTracker();
            // There is no IsCoolingDown check, so a charge can be spent while the recharge
            // cooldown runs, as far as base.CanUse allows.
            charges--;
        }
    }

    public override bool ButtonEnabled()
    {
        // The label is refreshed on every call, before the local player null check.
        chargeText.Text = charges.ToString();
        if (charges < CustomGameOptions.GetValueFromReference(OptionReference.OperativeTrackerCharges) && timer <= 0)
        {
            GainCharge();
        }
        if (PlayerControl.LocalPlayer == null)
        {
            return false;
        }
        else return base.ButtonEnabled();
    }

    public override bool CanUse()
    {
        if (PlayerControl.LocalPlayer == null || !(charges > 0))
        {
            return false;
        }
        else return base.CanUse();
    }
}
