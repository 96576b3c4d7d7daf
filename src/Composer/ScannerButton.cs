/*
 * Mirrors TrackerButton's charge cycle, dropping one scanner per charge, with the cap read from
 * OperativeScannerCharges. ButtonEnabled refreshes chargeText and calls GainCharge when charges
 * are below the cap and timer is at or below zero. OnClickAction spends a charge through
 * OperativeGadgets.DropScanner. Setup has to run first, because ButtonEnabled reads chargeText
 * before anything else.
 */
using TownOfImpostors.Common;
using TownOfImpostors.Queues;
using TownOfImpostors.Workers;
using UnityEngine;

namespace TownOfImpostors.Composer;

public class ScannerButton : CustomButton
{
    public TextRenderer chargeText = null;
    public int charges = 0;
    /// <summary>
    /// True from the moment the cap is hit until the first GainCharge call after a charge is spent.
    /// </summary>
    public bool maxChargesReached = false;

    public ScannerButton(ButtonCategory category, HudManager hudManager, OptionReference cooldownReference, SpriteName spriteName, UnityEngine.Vector2 positionOffset) : base(category, hudManager, cooldownReference, spriteName, positionOffset)
    {
    }

    public override void Setup()
    {
        base.Setup();
        // Clone of the timer text used as the charge counter, shifted from where the timer text
        // sits.
        chargeText = UnityEngine.Object.Instantiate(killButtonManager.TimerText, this.killButtonManager.transform);
        chargeText.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        chargeText.transform.position += new Vector3(-0.4f, 0.15f, 0f);
        chargeText.Color = new Color(0.13333334f, 0.45882353f, 0.54509807f, 1f);
        chargeText.Text = "";
    }

    public override void OnClickAction()
    {
        if (CanUse())
        {
            OperativeGadgets.DropScanner();
            // The decrement follows the drop call. CanUse lets this run only with charges above
            // zero, so the count does not go negative from here.
            charges--;
        }
    }

    private void GainCharge()
    {
        int maxCharges = CustomGameOptions.GetValueFromReference(OptionReference.OperativeScannerCharges);
        // Repeats the caller's check, so GainCharge does nothing at or above the cap whoever calls
        // it.
        if (charges >= maxCharges)
        {
            return;
        }

        // After a spend from the cap, this call only restarts the cooldown, so the spent charge
        // comes back after a full cooldown rather than at once.
        if (maxChargesReached)
        {
            StartCooldown();
            maxChargesReached = false;
            return;
        }

        // With a cap of 3 at 2: this makes 3, sets maxChargesReached and leaves the cooldown stopped.
        charges++;
        if (charges == CustomGameOptions.GetValueFromReference(OptionReference.OperativeScannerCharges))
        {
            maxChargesReached = true;
        }
        else
        {
            StartCooldown();
        }
    }

    public override bool ButtonEnabled()
    {
        chargeText.Text = charges.ToString();
        if (charges < CustomGameOptions.GetValueFromReference(OptionReference.OperativeScannerCharges) && timer <= 0)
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
        // Zero or fewer charges block the click, matching the decrement in OnClickAction.
        if (PlayerControl.LocalPlayer == null || charges <= 0)
        {
            return false;
        }
        else return base.CanUse();
    }
}
